/*
 * Runs a Unity screen where the user picks a worksheet for the theme chosen through refresh_data,
 * either to solve it or to peer-evaluate others. The chosen worksheet's identifiers and captions
 * are written to PlayerPrefs before the play_questions scene loads. The same component runs side
 * panels for changing the password, joining a subject or group code, and viewing rankings. Each
 * server call is a WWW coroutine that raises and lowers the shared LoadingEffect counter around
 * the request and shows a status message on failure. When the FichasOffline key exists,
 * refresh_data is switched off and loading goes through DownloadFicha.
 */
using Boo.Lang;
using Boo.Lang.Runtime;
using SimpleJSON;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Array = UnityScript.Lang.Array;

/// <summary>
/// Needs appConstants, language, refresh_data and DownloadFicha on the same GameObject, plus a
/// scene object tagged LoadingEffect; Awake looks each of these up.
/// </summary>
[Serializable]
public class choose_worksheet : MonoBehaviour
{
	/// <summary>
	/// Mode toggle button; setButtonsStateFazerAvaliar expects a child named imgTrue under it and
	/// under btn_avaliarOutros.
	/// </summary>
	public Button btn_fazerExercicios;

	public Button btn_avaliarOutros;

	public Button btn_geocaching;

	public Text txtlabelPoints;

	public Text txt_Choose_Theme_Level;

	public Text YearText;

	public Text ChapterText;

	public Text ThemeText;

	public Text WorksheetText;

	public Button btnConfiguration;

	public Button btnChat;

	public GameObject PanelConfiguration;

	public GameObject PanelChangePassword;

	public InputField newPassword;

	public InputField repeatPassword;

	public InputField actualPassword;

	public GameObject Panel_joinSubject;

	public GameObject Panel_joinGroup;

	public Dropdown Dropdown_subject;

	public Button btnRanking;

	public GameObject PanelRanking;

	public Dropdown DropdownClassifications;

	public RawImage imgWarningSubject;

	public Image warningFalseSubject;

	public Image warningTrueSubject;

	public Text txtWarningSubject;

	public InputField InputField_group;

	public RawImage imgWarningGroup;

	public Image warningFalseGroup;

	public Image warningTrueGroup;

	public Text txtWarningGroup;

	public RawImage imgWarningAbout;

	public Text txtWarningAbout;

	public Text txtWarning;

	public Image warningFalse;

	public Image warningTrue;

	/// <summary>
	/// Sibling component that owns the year, chapter and theme dropdowns and the subject data this
	/// screen reads.
	/// </summary>
	[NonSerialized]
	public refresh_data dataScript;

	/// <summary>
	/// Added at runtime in Awake, not taken from the scene.
	/// </summary>
	[NonSerialized]
	public TeacherData teacherScript;

	public confirmation confirmScript;

	public DownloadFicha OfflineScript;

	/// <summary>
	/// Its numImagesLoading counter is incremented before every request and decremented once the
	/// request finishes, so the pairs must stay balanced on every path.
	/// </summary>
	private LoadingEffect loadingEffectScript;

	/// <summary>
	/// Base for every request URL; Awake replaces the constructor default with
	/// GLOBALS.ServerAddress().
	/// </summary>
	private string URL_main_address;

	/// <summary>
	/// Parsed reply of the last worksheet load, or data given through setWorksheetData; it stays
	/// null until one of these happens, and the readers below then report no worksheets.
	/// </summary>
	private JSONNode worksheetData;

	private appConstants GLOBALS;

	private language LANG_SETTINGS;

	private int worksheet_count;

	/// <summary>
	/// True means peer-evaluation mode, false means exercise mode; it is mirrored in the
	/// btn_interactable preference so the mode survives a scene reload.
	/// </summary>
	private bool flag_avaliarOutros;

	/// <summary>
	/// Group codes in the same order as the real Dropdown_subject options, so a dropdown index can
	/// be used directly once the placeholder is gone.
	/// </summary>
	private Array id_groupCode_array;

	/// <summary>
	/// Each total_points array runs parallel to the nickname array of the same scope: index i in
	/// both belongs to the same ranking entry.
	/// </summary>
	private Array total_points_school_array;

	private Array total_points_country_array;

	private Array total_points_global_array;

	private Array total_points_competition_array;

	private Array nickname_school_array;

	private Array nickname_country_array;

	private Array nickname_global_array;

	private Array nickname_competition_array;

	private Text totalPoints;

	private bool is_student;

	public GameObject prefab_worksheet_lvl;

	public GameObject content_worksheet;

	/// <summary>
	/// Reused by panel_worksheet for each button it builds; it holds only the last one.
	/// </summary>
	private Button worksheet_button;

	/// <summary>
	/// Entry counts from the last classifications reply; panel_ranking uses them to decide how many
	/// rows to draw.
	/// </summary>
	private int country_classifications_count;

	private int global_classifications_count;

	private int school_classifications_count;

	private int competition_classifications_count;

	public GameObject prefab_panel_jogador;

	public GameObject content_ranking;

	/// <summary>
	/// The arrays are created here so Clear and push work even before any request has run.
	/// </summary>
	public choose_worksheet()
	{
		URL_main_address = "http://203.0.113.10/milageapp/";
		id_groupCode_array = new Array();
		total_points_school_array = new Array();
		total_points_country_array = new Array();
		total_points_global_array = new Array();
		total_points_competition_array = new Array();
		nickname_school_array = new Array();
		nickname_country_array = new Array();
		nickname_global_array = new Array();
		nickname_competition_array = new Array();
	}

	public virtual void Awake()
	{
		// FindWithTag returns null when no object has the tag, so the GetComponent call would
		// throw and Awake would stop there.
		loadingEffectScript = GameObject.FindWithTag("LoadingEffect").GetComponent<LoadingEffect>();
		GLOBALS = GetComponent<appConstants>();
		LANG_SETTINGS = GetComponent<language>();
		dataScript = GetComponent<refresh_data>();
		teacherScript = gameObject.AddComponent<TeacherData>();
		// In offline mode refresh_data must not run, because its data comes from the server.
		if (PlayerPrefs.HasKey("FichasOffline"))
		{
			dataScript.enabled = false;
		}
		URL_main_address = GLOBALS.ServerAddress();
		// Only the exact string true turns peer mode on; a missing key reads as empty and selects
		// exercise mode.
		flag_avaliarOutros = PlayerPrefs.GetString("btn_interactable") == "true";
	}

	public virtual void Start()
	{
		PlayerPrefs.SetString("prevScene", SceneManager.GetActiveScene().name);
		// The label is found by name only if the Inspector left it empty.
		if (totalPoints == null)
		{
			totalPoints = (Text)GameObject.Find("lbltotalPoints").GetComponent(typeof(Text));
		}
		updatePoints();
		setButtonsStateFazerAvaliar();
		btn_fazerExercicios.gameObject.SetActive(true);
		btn_avaliarOutros.gameObject.SetActive(true);
		btnConfiguration.gameObject.SetActive(true);
		print(PlayerPrefs.GetString("is_student"));
		// bool.Parse throws a FormatException unless the preference holds True or False in any
		// casing, so the login flow must have stored is_student before this scene loads; the
		// geocaching key below has the same requirement.
		is_student = bool.Parse(PlayerPrefs.GetString("is_student"));
		print("IS STUDENT");
		print(is_student);
		if (is_student)
		{
			btnChat.gameObject.SetActive(true);
		}
		else
		{
			btnChat.gameObject.SetActive(false);
		}
		btnRanking.gameObject.SetActive(true);
		txtWarning.gameObject.SetActive(false);
		imgWarningAbout.gameObject.SetActive(false);
		warningTrue.gameObject.SetActive(false);
		warningFalse.gameObject.SetActive(false);
		btn_geocaching.gameObject.SetActive(bool.Parse(PlayerPrefs.GetString("geocaching")));
		// In offline mode this component is disabled, so Update and the Escape handler stop
		// running. Every online-only button is hidden, and DownloadFicha takes over listing
		// worksheets.
		if (PlayerPrefs.HasKey("FichasOffline"))
		{
			enabled = false;
			btn_avaliarOutros.gameObject.SetActive(false);
			btn_geocaching.gameObject.SetActive(false);
			btnConfiguration.gameObject.SetActive(false);
			btnChat.gameObject.SetActive(false);
			btnRanking.gameObject.SetActive(false);
			GetComponent<DownloadFicha>().StartOffline();
			// Clears questions left by an earlier offline selection;
			// get_year_chapter_theme_worksheet_dropdownOption stores a new set when a worksheet is
			// picked.
			if (PlayerPrefs.HasKey("QuestionsOffline"))
			{
				PlayerPrefs.DeleteKey("QuestionsOffline");
			}
		}
	}

	/// <summary>
	/// Escape, which is also the Android back button, quits the app instead of going to another
	/// scene.
	/// </summary>
	public virtual void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			print("escape, back button");
			Application.Quit();
		}
	}

	public virtual void updatePoints()
	{
		// Shows the cached total, which refreshWorksheet updates after a successful refresh.
		totalPoints.text = PlayerPrefs.GetString("total_points");
	}

	public virtual string getIdUser()
	{
		return PlayerPrefs.GetString("current_id_user");
	}

	/// <summary>
	/// Loads the worksheet list for a theme and rebuilds the buttons. The subject setting decides
	/// whether peer evaluation is offered at all: if it does not parse as true, the screen is
	/// forced into exercise mode and the evaluate button is hidden.
	/// </summary>
	public virtual IEnumerator fill_in_worksheet(object id_theme)
	{
		bool peerEvaluation;
		bool.TryParse(dataScript.getSubjectData("subject_peer_evaluation"), out peerEvaluation);
		if (!peerEvaluation)
		{
			PlayerPrefs.SetString("btn_interactable", "false");
			flag_avaliarOutros = false;
			setButtonsStateFazerAvaliar();
			btn_avaliarOutros.gameObject.SetActive(false);
		}
		else if (!btn_avaliarOutros.gameObject.activeInHierarchy)
		{
			btn_avaliarOutros.gameObject.SetActive(true);
		}
		totalPoints.text = PlayerPrefs.GetString("total_points");
		print("points GetString " + PlayerPrefs.GetString("total_points"));
		panel_worksheetClear();
		// A request without the what_todo parameter asks for worksheets to solve; PEER_EVALUATION
		// asks for work to evaluate.
		string url = URL_main_address + "refreshform4?app=APP&theme=" + id_theme + "&iduser=" + getIdUser();
		if (flag_avaliarOutros)
		{
			url = url + "&what_todo=PEER_EVALUATION";
			print("avaliarOutros:" + url);
		}
		else
		{
			print("fazerExercicios:" + url);
		}
		loadingEffectScript.numImagesLoading++;
		WWW w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading--;
		// A transport error or an empty body ends the load. An empty body shows the connection
		// message and anything else shows the server-down message; the old buttons are already
		// gone by then.
		if (w.error != null || string.IsNullOrEmpty(w.text))
		{
			print("fill_worksheet erro:" + w.error);
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
			string text_message;
			if (w.text == string.Empty)
			{
				text_message = LANG_SETTINGS.getText("txt_confirm_internet");
			}
			else
			{
				text_message = LANG_SETTINGS.getText("txt_server_down");
			}
			confirmScript.showMsg(text_message, delegate
			{
			});
			w.Dispose();
			w = null;
			yield break;
		}
		// The body is URL-unescaped before JSON parsing.
		worksheetData = JSON.Parse(WWW.UnEscapeURL(w.text));
		print("fill_in_worksht_onChooseWS:" + w.text);
		w.Dispose();
		w = null;
		panel_worksheet();
		// DownloadFicha gets the data only in exercise mode; in peer mode it gets null.
		if (!flag_avaliarOutros)
		{
			OfflineScript.onLoadFichas(worksheetData);
		}
		else
		{
			OfflineScript.onLoadFichas(null);
		}
	}

	public virtual void connectionError()
	{
		confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
		confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet"), delegate
		{
		});
	}

	/// <summary>
	/// Same message as the parameterless overload when server_down is false; true shows the
	/// server-down text instead.
	/// </summary>
	public virtual void connectionError(bool server_down)
	{
		string text_message;
		if (!server_down)
		{
			text_message = LANG_SETTINGS.getText("txt_confirm_internet");
		}
		else
		{
			text_message = LANG_SETTINGS.getText("txt_server_down");
		}
		confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
		confirmScript.showMsg(text_message, delegate
		{
		});
	}

	/// <summary>
	/// Reads one field of worksheet val as a string. A null lookup gives an empty string, and any
	/// value that is not a string is converted through the Boo runtime coercion. Returns an empty
	/// string when nothing is loaded, but an index past the list is not checked here.
	/// </summary>
	public virtual string getWorksheetData(int val, string key)
	{
		string result;
		if (worksheetData != null)
		{
			JSONNode node = worksheetData["worksheets"][val][key];
			object value;
			if (node == null)
			{
				value = string.Empty;
			}
			else
			{
				value = node;
			}
			if (!(value is string))
			{
				value = RuntimeServices.Coerce(value, typeof(string));
			}
			result = (string)value;
		}
		else
		{
			result = string.Empty;
		}
		return result;
	}

	/// <summary>
	/// Returns 0 when no data has been loaded, so panel_worksheet then builds nothing.
	/// </summary>
	public virtual int getWorksheetCount()
	{
		int result;
		if (worksheetData != null)
		{
			result = worksheetData["worksheets"].Count;
		}
		else
		{
			result = 0;
		}
		return result;
	}

	public virtual void setWorksheetData(JSONNode data)
	{
		worksheetData = data;
	}

	/// <summary>
	/// Destroy only takes effect at the end of the frame, so the children keep their indices while
	/// this loop runs and every one of them is removed.
	/// </summary>
	public virtual void panel_worksheetClear()
	{
		int childCount = content_worksheet.transform.childCount;
		if (childCount > 0)
		{
			for (int i = 0; i < childCount; i++)
			{
				UnityEngine.Object.Destroy(content_worksheet.transform.GetChild(i).gameObject);
			}
		}
	}

	/// <summary>
	/// Builds one button per worksheet: its name and label come from worksheet_description, and its
	/// color comes from the difficulty value through GLOBALS.getColorByValue.
	/// </summary>
	public virtual void panel_worksheet()
	{
		panel_worksheetClear();
		int count = getWorksheetCount();
		for (int i = 0; i < count; i++)
		{
			GameObject worksheet_lvl = UnityEngine.Object.Instantiate(prefab_worksheet_lvl);
			worksheet_lvl.transform.SetParent(content_worksheet.transform, false);
			worksheet_lvl.name = getWorksheetData(i, "worksheet_description");
			((Text)worksheet_lvl.GetComponentInChildren(typeof(Text))).text = getWorksheetData(i, "worksheet_description");
			worksheet_button = worksheet_lvl.GetComponent<Button>();
			worksheet_button.image.color = GLOBALS.getColorByValue(getWorksheetData(i, "difficulty"));
			bool worksheetActivated;
			// A missing or unreadable worksheet_activated value counts as activated; only an
			// explicit false disables the button.
			if (!bool.TryParse(getWorksheetData(i, "worksheet_activated"), out worksheetActivated))
			{
				worksheetActivated = true;
			}
			if (worksheetActivated)
			{
				addListener_worksheet(worksheet_button, i);
			}
			else
			{
				// A disabled worksheet gets no click listener and shows the prefab's third child
				// instead, so clicking it does nothing.
				worksheet_button.transform.GetChild(2).gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// The index is passed as a parameter, so each delegate keeps its own value instead of sharing
	/// the loop counter.
	/// </summary>
	public virtual void addListener_worksheet(Button button, object i)
	{
		button.onClick.AddListener(delegate
		{
			get_year_chapter_theme_worksheet_dropdownOption(RuntimeServices.UnboxInt32(i));
		});
	}

	/// <summary>
	/// Records everything play_questions needs in PlayerPrefs and then switches scenes. The year,
	/// chapter and theme ids come from the loaded JSON's WorksheetInfo when offline and from the
	/// refresh_data dropdowns when online.
	/// </summary>
	public virtual void get_year_chapter_theme_worksheet_dropdownOption(int i)
	{
		print("id_assignment:" + getWorksheetData(i, "id_assignment"));
		if (PlayerPrefs.HasKey("FichasOffline"))
		{
			// Offline, the worksheet's questions are stored as raw JSON text, since play_questions
			// cannot fetch them from the server.
			PlayerPrefs.SetString("QuestionsOffline", worksheetData["worksheets"][i]["questions"].ToString());
			PlayerPrefs.SetString("id_year_vista1_5", string.Empty + (string)worksheetData["WorksheetInfo"]["years"]["id"]);
			PlayerPrefs.SetString("id_chapter_vista1_5", string.Empty + (string)worksheetData["WorksheetInfo"]["chapters"]["id"]);
			PlayerPrefs.SetString("id_theme_vista1_5", string.Empty + (string)worksheetData["WorksheetInfo"]["themes"]["id"]);
		}
		else
		{
			PlayerPrefs.SetString("id_year_vista1_5", string.Empty + dataScript.getIdYear());
			PlayerPrefs.SetString("id_chapter_vista1_5", string.Empty + dataScript.getIdChapter());
			PlayerPrefs.SetString("id_theme_vista1_5", string.Empty + dataScript.getIdTheme());
			PlayerPrefs.SetInt("years_dropdownValue", dataScript.years_dropdown.value);
		}
		// The dropdown captions are read even in offline mode, so dataScript and its dropdowns
		// must still exist then.
		PlayerPrefs.SetString("current_year", dataScript.years_dropdown.captionText.text);
		PlayerPrefs.SetString("current_chapter", dataScript.chapters_dropdown.captionText.text);
		PlayerPrefs.SetString("current_theme", dataScript.themes_dropdown.captionText.text);
		PlayerPrefs.SetString("current_worksheet", getWorksheetData(i, "worksheet_description"));
		PlayerPrefs.SetString("current_id_worksheet", getWorksheetData(i, "id_worksheet"));
		PlayerPrefs.SetString("current_id_assignment", getWorksheetData(i, "id_assignment"));
		print("i:" + i + " link:" + getWorksheetData(i, "link"));
		PlayerPrefs.SetString("worksheet_link_PDF", getWorksheetData(i, "link"));
		// Stored as True or False, the text form of the bool.
		PlayerPrefs.SetString("avaliarOutros", string.Empty + flag_avaliarOutros);
		// Reset before LoadScene so the next scene starts without leftover state.
		play_questions.resetScene();
		SceneManager.LoadScene("play_questions");
	}

	/// <summary>
	/// Each mode button saves its mode, updates both buttons and then reloads the list for the
	/// current theme, so switching mode always fetches a fresh list.
	/// </summary>
	public virtual void onClick_btn_fazerExercicios()
	{
		PlayerPrefs.SetString("btn_interactable", "false");
		flag_avaliarOutros = false;
		setButtonsStateFazerAvaliar();
		StartCoroutine(fill_in_worksheet(dataScript.getIdTheme()));
	}

	public virtual void onClick_btn_avaliarOutros()
	{
		// Peer evaluation is online-only, so the offline-mode button is hidden.
		OfflineScript.btnOfflineMode.gameObject.SetActive(false);
		PlayerPrefs.SetString("btn_interactable", "true");
		flag_avaliarOutros = true;
		setButtonsStateFazerAvaliar();
		StartCoroutine(fill_in_worksheet(dataScript.getIdTheme()));
	}

	/// <summary>
	/// The button for the active mode is made non-interactable and shows its imgTrue child; the
	/// other button stays clickable. In exercise mode, for example, only btn_avaliarOutros can be
	/// clicked.
	/// </summary>
	public virtual void setButtonsStateFazerAvaliar()
	{
		btn_fazerExercicios.interactable = flag_avaliarOutros;
		btn_fazerExercicios.transform.Find("imgTrue").gameObject.SetActive(!flag_avaliarOutros);
		btn_avaliarOutros.interactable = !flag_avaliarOutros;
		btn_avaliarOutros.transform.Find("imgTrue").gameObject.SetActive(flag_avaliarOutros);
	}

	/// <summary>
	/// Toggles the configuration panel and always closes its password and subject subpanels, so
	/// reopening it starts clean.
	/// </summary>
	public virtual void btnActiveOrDisable()
	{
		PanelConfiguration.SetActive(!PanelConfiguration.activeInHierarchy);
		PanelChangePassword.SetActive(false);
		Panel_joinSubject.SetActive(false);
	}

	public virtual void btnActiveOrDisable_PanelChangePassword()
	{
		PanelChangePassword.SetActive(!PanelChangePassword.activeInHierarchy);
	}

	public virtual void btnActiveOrDisable_panelSubject()
	{
		Panel_joinSubject.SetActive(!Panel_joinSubject.activeInHierarchy);
	}

	public virtual void btnActiveOrDisable_panelGroup()
	{
		Panel_joinGroup.SetActive(!Panel_joinGroup.activeInHierarchy);
	}

	/// <summary>
	/// Group codes are forced to upper case while typing, before addGroup sends them.
	/// </summary>
	public virtual void onChange_InputField_group()
	{
		InputField_group.text = InputField_group.text.ToUpper();
	}

	public virtual void LoadSceneRegisto()
	{
		SceneManager.LoadScene("registration");
	}

	/// <summary>
	/// Checks in this order: all three fields filled, then new and repeat equal, then a POST with
	/// old and new passwords. Each failure shows its own text on txtWarning for two seconds.
	/// </summary>
	public virtual IEnumerator getNewPassword()
	{
		string id_user = PlayerPrefs.GetString("current_id_user");
		if (newPassword.text != string.Empty && repeatPassword.text != string.Empty && actualPassword.text != string.Empty)
		{
			if (newPassword.text == repeatPassword.text)
			{
				string url = URL_main_address + "change?id_user=" + id_user;
				WWWForm form = new WWWForm();
				form.AddField("old", actualPassword.text);
				form.AddField("new", newPassword.text);
				loadingEffectScript.numImagesLoading++;
				WWW w = new WWW(url, form);
				yield return w;
				loadingEffectScript.numImagesLoading--;
				if (w.error != null || string.IsNullOrEmpty(w.text))
				{
					print(w.error);
					confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
					string text_message;
					if (w.text == string.Empty)
					{
						text_message = LANG_SETTINGS.getText("txt_confirm_internet");
					}
					else
					{
						text_message = LANG_SETTINGS.getText("txt_server_down");
					}
					confirmScript.showMsg(text_message, delegate
					{
					});
					w.Dispose();
					w = null;
					yield break;
				}
				print("w:" + w.text);
				JSONNode data = JSON.Parse(w.text);
				string status = (string)data["status"];
				w.Dispose();
				w = null;
				// Only this exact status string counts as a wrong current password; every other
				// reply is taken as success.
				if (status == "error: old pass does not match")
				{
					txtWarning.gameObject.SetActive(true);
					txtWarning.text = LANG_SETTINGS.currentPasswordNotMatch;
					StartCoroutine(disable_imgWarning());
				}
				else
				{
					txtWarning.gameObject.SetActive(true);
					txtWarning.text = LANG_SETTINGS.passwordChanged;
					StartCoroutine(disable_imgWarning());
					// The stored password is updated because refreshWorksheet signs in again with
					// it.
					PlayerPrefs.SetString("user_password", newPassword.text);
					newPassword.text = string.Empty;
					repeatPassword.text = string.Empty;
					actualPassword.text = string.Empty;
					StartCoroutine(disable_panelConfiguration());
				}
			}
			else
			{
				txtWarning.gameObject.SetActive(true);
				txtWarning.text = LANG_SETTINGS.passwordNotMatch;
				StartCoroutine(disable_imgWarning());
			}
		}
		else
		{
			txtWarning.gameObject.SetActive(true);
			txtWarning.text = LANG_SETTINGS.fillFields;
			StartCoroutine(disable_imgWarning());
		}
	}

	public virtual void SubmitNewPassword()
	{
		StartCoroutine(getNewPassword());
	}

	public virtual IEnumerator disable_panelConfiguration()
	{
		yield return new WaitForSeconds(2f);
		PanelConfiguration.SetActive(false);
	}

	/// <summary>
	/// Hides the subject, group and password warning texts together after two seconds, whichever
	/// one was shown.
	/// </summary>
	public virtual IEnumerator disable_imgWarning()
	{
		yield return new WaitForSeconds(2f);
		txtWarningSubject.gameObject.SetActive(false);
		imgWarningSubject.gameObject.SetActive(false);
		imgWarningGroup.gameObject.SetActive(false);
		txtWarningGroup.gameObject.SetActive(false);
		txtWarning.gameObject.SetActive(false);
	}

	public virtual IEnumerator disable_imgWarning2()
	{
		yield return new WaitForSeconds(2f);
		imgWarningAbout.gameObject.SetActive(false);
	}

	public virtual void get_Subject_onClick()
	{
		StartCoroutine(get_Subject());
	}

	/// <summary>
	/// The first pick removes the placeholder option and steps the value back one place. For
	/// example, choosing index 1, the first real subject, leaves value 0, which matches
	/// id_groupCode_array[0].
	/// </summary>
	public virtual void onChange_DropdownSubject(int val)
	{
		if (Dropdown_subject.options[0].text == LANG_SETTINGS.chooseSubject_ddGroupCode)
		{
			Dropdown_subject.options.RemoveAt(0);
			Dropdown_subject.value--;
		}
	}

	/// <summary>
	/// Rebuilds the subject dropdown with a placeholder first, then one option per group code
	/// returned for the app language. Descriptions go into the dropdown and codes into
	/// id_groupCode_array in the same order.
	/// </summary>
	public virtual IEnumerator get_Subject()
	{
		id_groupCode_array.Clear();
		Dropdown_subject.ClearOptions();
		Dropdown_subject.options.Add(new Dropdown.OptionData(LANG_SETTINGS.chooseSubject_ddGroupCode));
		string id_country = PlayerPrefs.GetString("app_language");
		string url = URL_main_address + "get_groupcodes?code_country=" + id_country + "&id_subject=MATH";
		print("url" + url);
		loadingEffectScript.numImagesLoading++;
		WWW w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading--;
		if (w.error != null || string.IsNullOrEmpty(w.text))
		{
			print(w.error);
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
			string text_message;
			if (w.text == string.Empty)
			{
				text_message = LANG_SETTINGS.getText("txt_confirm_internet");
			}
			else
			{
				text_message = LANG_SETTINGS.getText("txt_server_down");
			}
			confirmScript.showMsg(text_message, delegate
			{
			});
			w.Dispose();
			w = null;
			yield break;
		}
		JSONNode data = JSON.Parse(w.text);
		w.Dispose();
		w = null;
		int count = data["group_codes"].Count;
		string my_alinea = null;
		for (int i = 0; i < count; i++)
		{
			my_alinea = data["group_codes"][i]["group_description"];
			Dropdown_subject.options.Add(new Dropdown.OptionData(my_alinea));
			my_alinea = (string)data["group_codes"][i]["group_code"];
			id_groupCode_array.push(my_alinea);
		}
		Dropdown_subject.RefreshShownValue();
	}

	public virtual void onClick_addSubject()
	{
		StartCoroutine(addSubject());
	}

	/// <summary>
	/// Refuses to send while the caption still shows the placeholder. Otherwise the selected index
	/// picks the group code, which relies on onChange_DropdownSubject having removed the
	/// placeholder.
	/// </summary>
	public virtual IEnumerator addSubject()
	{
		string current_id_user = PlayerPrefs.GetString("current_id_user");
		if (Dropdown_subject.captionText.text != LANG_SETTINGS.chooseSubject_ddGroupCode)
		{
			string url = URL_main_address + "add_groupcode?group_code=" + id_groupCode_array[Dropdown_subject.value] + "&id_user=" + current_id_user;
			print("URL: " + url);
			loadingEffectScript.numImagesLoading++;
			WWW w = new WWW(url);
			yield return w;
			loadingEffectScript.numImagesLoading--;
			if (w.error != null || string.IsNullOrEmpty(w.text))
			{
				print(w.error);
				confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
				string text_message;
				if (w.text == string.Empty)
				{
					text_message = LANG_SETTINGS.getText("txt_confirm_internet");
				}
				else
				{
					text_message = LANG_SETTINGS.getText("txt_server_down");
				}
				confirmScript.showMsg(text_message, delegate
				{
				});
				w.Dispose();
				w = null;
				// On a network failure the subject panel is toggled as well, closing it if it was
				// open.
				btnActiveOrDisable_panelSubject();
				yield break;
			}
			print("addSubject Reply:" + w.text);
			w.Dispose();
			w = null;
			txtWarningSubject.gameObject.SetActive(true);
			imgWarningSubject.gameObject.SetActive(true);
			txtWarningSubject.text = LANG_SETTINGS.subjectAdded;
			warningTrueSubject.gameObject.SetActive(true);
			warningFalseSubject.gameObject.SetActive(false);
			StartCoroutine(disable_imgWarning());
			// After success the subject list is refreshed in the background, and the panel is
			// toggled closed two seconds later.
			StartCoroutine(refreshWorksheet());
			yield return new WaitForSeconds(2f);
			btnActiveOrDisable_panelSubject();
		}
		else
		{
			txtWarningSubject.gameObject.SetActive(true);
			txtWarningSubject.text = LANG_SETTINGS.chooseSubject_ddGroupCode;
			imgWarningSubject.gameObject.SetActive(true);
			warningTrueSubject.gameObject.SetActive(false);
			warningFalseSubject.gameObject.SetActive(true);
			StartCoroutine(disable_imgWarning());
		}
	}

	public virtual void onClick_addGroup()
	{
		StartCoroutine(addGroup());
	}

	/// <summary>
	/// Sends the typed code URL-escaped. A reply whose group_codes field is exactly GROUP CODE DOES
	/// NOT EXIST shows the invalid-code warning; any other reply counts as joined.
	/// </summary>
	public virtual IEnumerator addGroup()
	{
		string current_id_user = PlayerPrefs.GetString("current_id_user");
		if (InputField_group.text != string.Empty)
		{
			string url = URL_main_address + "add_groupcode?group_code=" + WWW.EscapeURL(InputField_group.text) + "&id_user=" + current_id_user;
			print("URL: " + url);
			loadingEffectScript.numImagesLoading++;
			WWW w = new WWW(url);
			yield return w;
			loadingEffectScript.numImagesLoading--;
			if (w.error != null || string.IsNullOrEmpty(w.text))
			{
				print(w.error);
				confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
				string text_message;
				if (w.text == string.Empty)
				{
					text_message = LANG_SETTINGS.getText("txt_confirm_internet");
				}
				else
				{
					text_message = LANG_SETTINGS.getText("txt_server_down");
				}
				confirmScript.showMsg(text_message, delegate
				{
				});
				w.Dispose();
				w = null;
				yield break;
			}
			print("addGroup Reply:" + w.text);
			JSONNode data = JSON.Parse(w.text);
			string status = (string)data["group_codes"];
			w.Dispose();
			w = null;
			if (status == "GROUP CODE DOES NOT EXIST")
			{
				txtWarningGroup.gameObject.SetActive(true);
				imgWarningGroup.gameObject.SetActive(true);
				txtWarningGroup.text = LANG_SETTINGS.invalidGroupCode;
				warningTrueGroup.gameObject.SetActive(false);
				warningFalseGroup.gameObject.SetActive(true);
				StartCoroutine(disable_imgWarning());
			}
			else
			{
				txtWarningGroup.gameObject.SetActive(true);
				imgWarningGroup.gameObject.SetActive(true);
				txtWarningGroup.text = LANG_SETTINGS.groupAdded;
				warningTrueGroup.gameObject.SetActive(true);
				warningFalseGroup.gameObject.SetActive(false);
				StartCoroutine(disable_imgWarning());
				StartCoroutine(refreshWorksheet());
				InputField_group.text = string.Empty;
				yield return new WaitForSeconds(2f);
				btnActiveOrDisable_panelGroup();
			}
		}
		else
		{
			txtWarningGroup.gameObject.SetActive(true);
			txtWarningGroup.text = LANG_SETTINGS.chooseGroup_fillField;
			imgWarningGroup.gameObject.SetActive(true);
			warningTrueGroup.gameObject.SetActive(false);
			warningFalseGroup.gameObject.SetActive(true);
			StartCoroutine(disable_imgWarning());
		}
	}

	/// <summary>
	/// Keeps at most one competition option at index 3: an existing one is removed first, and a new
	/// one is added only when the subject names a competition. Option 3 therefore exists only while
	/// there is a competition to rank.
	/// </summary>
	public virtual void add_competition()
	{
		if (DropdownClassifications.options.Count == 4)
		{
			DropdownClassifications.options.RemoveAt(3);
		}
		string subjectData = dataScript.getSubjectData("subject_competition");
		if (subjectData != string.Empty)
		{
			DropdownClassifications.options.Add(new Dropdown.OptionData(subjectData));
		}
		print("entrou no add_competition");
	}

	public virtual void call_classifications()
	{
		StartCoroutine(get_classifications());
	}

	/// <summary>
	/// Fetches all four ranking scopes in one request and fills the parallel arrays. Every array is
	/// cleared first, so a smaller reply leaves no stale entries, and panel_ranking runs after
	/// that.
	/// </summary>
	public virtual IEnumerator get_classifications()
	{
		string id_country = PlayerPrefs.GetString("app_language");
		string current_id_school = PlayerPrefs.GetString("current_id_school");
		string url = URL_main_address + "get_classifications?code_country=" + id_country + "&id_school=" + current_id_school + "&id_subject=" + dataScript.getIdYear();
		loadingEffectScript.numImagesLoading++;
		WWW w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading--;
		print(url);
		if (w.error != null || string.IsNullOrEmpty(w.text))
		{
			print(w.error);
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
			string text_message;
			if (w.text == string.Empty)
			{
				text_message = LANG_SETTINGS.getText("txt_confirm_internet");
			}
			else
			{
				text_message = LANG_SETTINGS.getText("txt_server_down");
			}
			confirmScript.showMsg(text_message, delegate
			{
			});
			w.Dispose();
			w = null;
			yield break;
		}
		JSONNode data = JSON.Parse(w.text);
		w.Dispose();
		w = null;
		country_classifications_count = data["country_classifications"].Count;
		global_classifications_count = data["global_classifications"].Count;
		school_classifications_count = data["school_classifications"].Count;
		competition_classifications_count = data["competition_classifications"].Count;
		total_points_country_array.clear();
		nickname_country_array.clear();
		total_points_global_array.clear();
		nickname_global_array.clear();
		total_points_school_array.clear();
		nickname_school_array.clear();
		total_points_competition_array.clear();
		nickname_competition_array.clear();
		string my_variable = null;
		for (int i = 0; i < country_classifications_count; i++)
		{
			my_variable = data["country_classifications"][i]["total_points"];
			total_points_country_array.push(my_variable);
			my_variable = data["country_classifications"][i]["nickname"];
			nickname_country_array.push(my_variable);
		}
		for (int i = 0; i < global_classifications_count; i++)
		{
			my_variable = data["global_classifications"][i]["total_points"];
			total_points_global_array.push(my_variable);
			my_variable = data["global_classifications"][i]["nickname"];
			nickname_global_array.push(my_variable);
		}
		for (int i = 0; i < school_classifications_count; i++)
		{
			my_variable = data["school_classifications"][i]["total_points"];
			total_points_school_array.push(my_variable);
			my_variable = data["school_classifications"][i]["nickname"];
			nickname_school_array.push(my_variable);
		}
		for (int i = 0; i < competition_classifications_count; i++)
		{
			my_variable = data["competition_classifications"][i]["total_points"];
			total_points_competition_array.push(my_variable);
			my_variable = data["competition_classifications"][i]["nickname"];
			nickname_competition_array.push(my_variable);
		}
		panel_ranking();
	}

	/// <summary>
	/// The dropdown index picks the scope: 0 school, 1 country, 2 global, 3 competition. Any other
	/// value gives a count of 0 and no rows.
	/// </summary>
	public virtual void panel_ranking()
	{
		if (content_ranking.transform.childCount != 0)
		{
			for (int i = 0; i < content_ranking.transform.childCount; i++)
			{
				UnityEngine.Object.Destroy(content_ranking.transform.GetChild(i).gameObject);
			}
		}
		print("country_classifications_count" + country_classifications_count + "_" + school_classifications_count + "_" + global_classifications_count);
		int count = 0;
		if (DropdownClassifications.value == 0)
		{
			count = school_classifications_count;
		}
		else if (DropdownClassifications.value == 1)
		{
			count = country_classifications_count;
		}
		else if (DropdownClassifications.value == 2)
		{
			count = global_classifications_count;
		}
		else if (DropdownClassifications.value == 3)
		{
			count = competition_classifications_count;
		}
		print("count_all" + count);
		// Ranks are shown starting at 1 and read from array index i - 1. With a school count of 3,
		// for example, rows 1, 2 and 3 show entries 0, 1 and 2.
		for (int i = 1; i <= count; i++)
		{
			GameObject panel_jogador = UnityEngine.Object.Instantiate(prefab_panel_jogador);
			panel_jogador.transform.SetParent(content_ranking.transform, false);
			panel_jogador.name = i.ToString();
			((Text)panel_jogador.transform.Find("txtRank").GetComponentInChildren(typeof(Text))).text = i.ToString();
			if (DropdownClassifications.value == 0)
			{
				((Text)panel_jogador.transform.Find("txtNickName").GetComponentInChildren(typeof(Text))).text = string.Empty + nickname_school_array[i - 1];
				((Text)panel_jogador.transform.Find("txtPoints").GetComponentInChildren(typeof(Text))).text = string.Empty + total_points_school_array[i - 1];
			}
			else if (DropdownClassifications.value == 1)
			{
				((Text)panel_jogador.transform.Find("txtNickName").GetComponentInChildren(typeof(Text))).text = string.Empty + nickname_country_array[i - 1];
				((Text)panel_jogador.transform.Find("txtPoints").GetComponentInChildren(typeof(Text))).text = string.Empty + total_points_country_array[i - 1];
			}
			else if (DropdownClassifications.value == 2)
			{
				((Text)panel_jogador.transform.Find("txtNickName").GetComponentInChildren(typeof(Text))).text = string.Empty + nickname_global_array[i - 1];
				((Text)panel_jogador.transform.Find("txtPoints").GetComponentInChildren(typeof(Text))).text = string.Empty + total_points_global_array[i - 1];
			}
			else if (DropdownClassifications.value == 3)
			{
				((Text)panel_jogador.transform.Find("txtNickName").GetComponentInChildren(typeof(Text))).text = string.Empty + nickname_competition_array[i - 1];
				((Text)panel_jogador.transform.Find("txtPoints").GetComponentInChildren(typeof(Text))).text = string.Empty + total_points_competition_array[i - 1];
			}
		}
		DropdownClassifications.RefreshShownValue();
	}

	public virtual void btnActiveOrDisable_PanelRanking()
	{
		PanelRanking.SetActive(!PanelRanking.activeInHierarchy);
	}

	/// <summary>
	/// Signs in again with the stored email and password to reload the subject data. Only a
	/// teacher_status of Ok updates the cached reply, the points label and the year dropdown; any
	/// other status changes nothing.
	/// </summary>
	public virtual IEnumerator refreshWorksheet()
	{
		string user_email = PlayerPrefs.GetString("user_email");
		string user_password = PlayerPrefs.GetString("user_password");
		string URL = URL_main_address + "refresh_form_subjects?app=APP&email=" + WWW.EscapeURL(user_email);
		WWWForm form = new WWWForm();
		form.AddField("pass", user_password);
		loadingEffectScript.numImagesLoading++;
		WWW w = new WWW(URL, form);
		yield return w;
		loadingEffectScript.numImagesLoading--;
		if (w.error != null || string.IsNullOrEmpty(w.text))
		{
			print(w.error);
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status"));
			string text_message;
			if (w.text == string.Empty)
			{
				text_message = LANG_SETTINGS.getText("txt_confirm_internet");
			}
			else
			{
				text_message = LANG_SETTINGS.getText("txt_server_down");
			}
			confirmScript.showMsg(text_message, delegate
			{
			});
			w.Dispose();
			w = null;
			yield break;
		}
		print(w.text);
		JSONNode data = JSON.Parse(w.text);
		string status = (string)data["teacher_status"];
		if (status == "Ok")
		{
			print("refresh:" + data.ToString());
			// The raw reply is kept under recebeDados for other code that reads that key.
			PlayerPrefs.SetString("recebeDados", w.text);
			JSONNode total_points = data["teacher"]["total_points"];
			PlayerPrefs.SetString("total_points", total_points);
			updatePoints();
			// Rebuilds the year dropdown, so a newly joined subject or group appears without a new
			// login.
			dataScript.fill_in_year(false);
		}
		w.Dispose();
		w = null;
	}

	public virtual void logout()
	{
		// The stored credentials are overwritten with the word logout before the login scene
		// loads.
		PlayerPrefs.SetString("user_email", "logout");
		PlayerPrefs.SetString("user_password", "logout");
		SceneManager.LoadScene("login");
	}

	public virtual void onClick_Exit()
	{
		Application.Quit();
	}

	public virtual void onClick_btn_geocaching()
	{
		SceneManager.LoadScene("geocaching");
	}

	public virtual void Main()
	{
	}
}
