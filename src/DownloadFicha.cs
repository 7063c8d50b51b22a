/*
 * Takes the loaded worksheets offline and later sends the work done offline back to the server.
 * onLoadFichas receives the worksheet list, and onClick_OfflineMode asks for confirmation. It then
 * runs attemptDownload when no "FichasOffline" preference exists, or attempUpload when one does.
 * The download fetches each worksheet's questions and saves images, instructions, earlier answers
 * and videos to disk, then stores the whole JSON in PlayerPrefs. The upload walks that JSON, posts
 * stored answers and queued requests, and ends by discarding the offline data. The coroutines
 * share uploadStatus and userConfirm to pass results and to wait on the retry/cancel dialog.
 */
using System;
using System.Collections;
using System.IO;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class DownloadFicha : MonoBehaviour
{

	public progress_Indicator progressScript;
	public confirmation confirmScript;
	public Button btnOfflineMode;
	public Sprite downloadSprite;
	public Sprite uploadSprite;
	private refresh_data dataScript;
	private choose_worksheet chooseScript;
	private JSONNode worksheetData;
	private appConstants GLOBALS;
	private language LANG_SETTINGS;
	/// <summary>
	/// Replaced in Start by GLOBALS.ServerAddress() and refreshed before each upload. Endpoint
	/// names are appended to it directly, with no separator added.
	/// </summary>
	private string URL_main_address = "http://203.0.113.10/milageapp/";
	/// <summary>
	/// Only read, in onLoadFichas, where it gates whether the offline button is shown.
	/// </summary>
	private bool can_work_offline = true;
	/// <summary>
	/// Set to SUCCESS or FAIL by getQuestions and saveWWWBytes. Callers read it right after
	/// yielding on those coroutines to decide whether to go on.
	/// </summary>
	private UploadStatus uploadStatus = UploadStatus.NONE;
	/// <summary>
	/// WAIT while the retry dialog is open, CONFIRM to retry, CANCEL to end the retry loops.
	/// attemptDownload resets it to WAIT so a CANCEL left from an earlier run does not skip every
	/// request.
	/// </summary>
	public UserConfirm userConfirm;
	
	/// <summary>
	/// All four components come from this same GameObject. The offline button stays hidden until
	/// onLoadFichas or StartOffline shows it.
	/// </summary>
	public virtual void Awake()
	{
		GLOBALS = GetComponent<appConstants>();
		LANG_SETTINGS = GetComponent<language>();
		dataScript = GetComponent<refresh_data>();
		chooseScript = GetComponent<choose_worksheet>();
		btnOfflineMode.gameObject.SetActive(false);
	}
	
	public virtual void Start()
	{
		URL_main_address = GLOBALS.ServerAddress();
	}
	
	public virtual void Update()
	{
	}
	
	/// <summary>
	/// Restores the saved JSON and writes the captions stored by DDToJSON back onto the dropdowns.
	/// It locks the dropdowns, hands the data to chooseScript and shows the button with the upload
	/// sprite, so the next click uploads.
	/// </summary>
	public virtual void StartOffline()
	{
		worksheetData = JSON.Parse(PlayerPrefs.GetString("FichasOffline"));
		dataScript.years_dropdown.captionText.text = (string) worksheetData["WorksheetInfo"]["years"]["caption"];
		dataScript.chapters_dropdown.captionText.text = (string) worksheetData["WorksheetInfo"]["chapters"]["caption"];
		dataScript.themes_dropdown.captionText.text = (string) worksheetData["WorksheetInfo"]["themes"]["caption"];
		dataScript.lockDropdowns(true);
		chooseScript.setWorksheetData(worksheetData);
		chooseScript.panel_worksheet();
		btnOfflineMode.GetComponent<Image>().sprite = uploadSprite;
		btnOfflineMode.gameObject.SetActive(true);
	}
	
	private string getIdUser()
	{
		return PlayerPrefs.GetString("current_id_user");
	}
	
	/// <summary>
	/// Indexes the "worksheets" array at val. It returns an empty string when no data is loaded or
	/// the key is missing.
	/// </summary>
	private string getWorksheetData(int val, string key)
	{
		if (worksheetData == null)
		{
			return string.Empty;
		}
		JSONNode node = worksheetData["worksheets"][val][key];
		return (node == null) ? string.Empty : (string) node;
	}
	
	/// <summary>
	/// Re-read on every call, so the loop bound in attemptDownload shrinks after a worksheet is
	/// removed.
	/// </summary>
	private int getWorksheetCount()
	{
		return (worksheetData == null) ? 0 : worksheetData["worksheets"].Count;
	}
	
	/// <summary>
	/// Reads a field under the alinea's "answerData". Missing values become empty strings, so the
	/// form still gets every field.
	/// </summary>
	private string getAlAnswerData(JSONNode data, string key)
	{
		if (data == null)
		{
			return string.Empty;
		}
		JSONNode node = data["answerData"][key];
		return (node == null) ? string.Empty : (string) node;
	}
	
	public virtual void onClick_OfflineMode()
	{
		confirmScript.setLabelConfirm(LANG_SETTINGS.getText("btnsubmitopcaoescolhida"));
		confirmScript.setLabelCancel(LANG_SETTINGS.getText("btn_cancel"));
		// The saved key decides the mode: present means offline work exists to upload, absent
		// means a download is offered.
		if (PlayerPrefs.HasKey("FichasOffline"))
		{
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_proceed_upload"), attempUploadWrap, null);
		}
		else
		{
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_proceed_download"), attemptDownloadWrap, null);
		}
	}
	
	/// <summary>
	/// Reached after a finished upload, after a confirmed discard and after a failed or cancelled
	/// download step. It deletes the offline files and key, restores the download sprite and
	/// restarts chooseScript with a cleared panel. It also unlocks and re-enables dataScript, and
	/// re-runs its Start only when hasStarted is true.
	/// </summary>
	public virtual void onClick_DiscardOfflineMode()
	{
		removeOfflineData();
		progressScript.closePanel();
		print("Online");
		btnOfflineMode.GetComponent<Image>().sprite = downloadSprite;
		chooseScript.enabled = true;
		chooseScript.Start();
		chooseScript.panel_worksheetClear();
		dataScript.lockDropdowns(false);
		dataScript.enabled = true;
		if (dataScript.hasStarted)
		{
			dataScript.Start();
		}
	}
	
	public virtual void onLoadFichas(JSONNode worksheetData)
	{
		// Kept as a reference, so attemptDownload later adds "questions" and "WorksheetInfo" to
		// this same node.
		this.worksheetData = worksheetData;
		int worksheetCount = (worksheetData == null) ? 0 : worksheetData["worksheets"].Count;
		print("canWorkOffline:" + can_work_offline);
		// For example, null data gives a count of 0 and the button stays hidden.
		btnOfflineMode.gameObject.SetActive(can_work_offline && worksheetCount > 0);
	}
	
	public virtual void attempUploadWrap()
	{
		StartCoroutine(attempUpload());
	}
	
	/// <summary>
	/// A first pass counts the alineas holding answerData to size the progress bar. With 4 answers
	/// the unit is 0.25, and the third answer sets progress 0.5 and the title "3 / 4". Per
	/// worksheet the rating goes first, then for each alinea its answer and then its evaluation.
	/// Any failure closes the panel, calls onFailUpload and stops. Each sent entry is nulled only
	/// in the in-memory JSON, after its request succeeds.
	/// </summary>
	public virtual IEnumerator attempUpload()
	{
		yield return StartCoroutine(GLOBALS.setupServerAddress());
		URL_main_address = GLOBALS.ServerAddress();
		int answersTotal = 0;
		foreach (JSONNode ws in this.worksheetData["worksheets"].Childs)
		{
			foreach (JSONNode qs in ws["questions"]["questions"].Childs)
			{
				foreach (JSONNode al in qs["alineas"].Childs)
				{
					if (al["answerData"] != null)
					{
						answersTotal++;
					}
				}
			}
		}
		progressScript.openPanel();
		float progressAnswerUnit = 1f / answersTotal;
		int answersCounter = 0;
		WWW w;
		foreach (JSONNode ws in this.worksheetData["worksheets"].Childs)
		{
			// Called per worksheet before any of its answer files is loaded. In attemptDownload
			// the same call returns the folder those files were saved to.
			GLOBALS.setOfflineWorksheetId((string) ws["id_worksheet"]);
			if (ws["ratingUrlArgs"] != null)
			{
				print("uploadWorksheetRating:" + URL_main_address + (string) ws["ratingUrlArgs"]);
				w = new WWW(URL_main_address + (string) ws["ratingUrlArgs"]);
				yield return w;
				// A request counts as failed when WWW reports an error or the body is empty.
				if (w.error != null || string.IsNullOrEmpty(w.text))
				{
					print("Error uploading worksheetRating. code:" + w.error);
					progressScript.closePanel();
					w.Dispose();
					w = null;
					onFailUpload();
					yield break;
				}
				w.Dispose();
				ws["ratingUrlArgs"] = null;
			}
			foreach (JSONNode qs in ws["questions"]["questions"].Childs)
			{
				foreach (JSONNode al in qs["alineas"].Childs)
				{
					if (al["answerData"] != null)
					{
						progressScript.setProgress(answersCounter * progressAnswerUnit);
						progressScript.setTitle("uploading answers\n" + (++answersCounter) + " / " + answersTotal);
						WWWForm form = new WWWForm();
						form.AddField("idyear", getAlAnswerData(al, "idyear"));
						form.AddField("idchapter", getAlAnswerData(al, "idchapter"));
						form.AddField("idtheme", getAlAnswerData(al, "idtheme"));
						form.AddField("idworksheet", getAlAnswerData(al, "idworksheet"));
						form.AddField("idquestion", getAlAnswerData(al, "idquestion"));
						form.AddField("idalinea", getAlAnswerData(al, "idalinea"));
						form.AddField("iduser", getAlAnswerData(al, "iduser"));
						form.AddField("ip_address", getAlAnswerData(al, "ip_address"));
						form.AddField("gps_address", getAlAnswerData(al, "gps_address"));
						form.AddField("gps_location", getAlAnswerData(al, "gps_location"));
						form.AddField("timestamp", getAlAnswerData(al, "timestamp"));
						form.AddField("what_todo", getAlAnswerData(al, "what_todo"));
						form.AddField("worksheet_completed", getAlAnswerData(al, "worksheet_completed"));
						form.AddField("multiplechoicevalue", getAlAnswerData(al, "multiplechoicevalue"));
						if (getAlAnswerData(al, "what_todo") == "OPENANSWER")
						{
							string filename;
							if (getAlAnswerData(al, "what_type_open_answer") == "WRITE" || getAlAnswerData(al, "what_type_open_answer") == "UPLOAD_FILE")
							{
								form.AddField("what_type_open_answer", getAlAnswerData(al, "what_type_open_answer"));
								filename = GLOBALS.loadAnswerFile((string) al["id_alinea"]);
								print("load:" + filename);
								w = new WWW(filename);
								yield return w;
								if (w.error != null || string.IsNullOrEmpty(w.text))
								{
									print("Error reading local answer. code:" + w.error);
									progressScript.closePanel();
									w.Dispose();
									w = null;
									onFailUpload();
									yield break;
								}
								if (getAlAnswerData(al, "what_type_open_answer") == "WRITE")
								{
									form.AddField("text_answer", w.text);
								}
								else
								{
									form.AddBinaryData("imageAnswer", w.bytes);
								}
								w.Dispose();
							}
							else
							{
								// Other open answers span several image files. File 1 has no
								// suffix and later ones end in "_2", "_3", matching the names
								// saveWWWBytes used on download. With 3 images the form gets
								// imageAnswer, imageAnswer_p2, imageAnswer_p3 and
								// problem_resolution_part_count 3. With 1 image the count field is
								// left out.
								int numImages = int.Parse(getAlAnswerData(al, "number_images_resolution"));
								if (numImages > 1)
								{
									form.AddField("problem_resolution_part_count", numImages);
								}
								for (int i = 1; i <= numImages; i++)
								{
									filename = GLOBALS.loadAnswerFile((string) al["id_alinea"]) + ((i <= 1) ? string.Empty : "_" + i);
									print("load:" + filename);
									w = new WWW(filename);
									yield return w;
									if (w.error != null || string.IsNullOrEmpty(w.text))
									{
										print("Error reading local answer. code:" + w.error);
										progressScript.closePanel();
										w.Dispose();
										w = null;
										onFailUpload();
										yield break;
									}
									else
									{
										form.AddBinaryData("imageAnswer" + ((i <= 1) ? string.Empty : "_p" + i), w.bytes, "photoMILAGE.jpg", "image/jpg");
										w.Dispose();
									}
								}
							}
						}
						// The same endpoint receives every answer type; what_todo and the optional
						// parts tell them apart.
						print("uploadAnswer:" + URL_main_address + "upload_problem_resolution");
						w = new WWW(URL_main_address + "upload_problem_resolution", form);
						yield return w;
						print("reply:" + w.text);
						if (w.error != null || string.IsNullOrEmpty(w.text))
						{
							print("Error uploading answer. code:" + w.error);
							progressScript.closePanel();
							w.Dispose();
							w = null;
							onFailUpload();
							yield break;
						}
						w.Dispose();
						al["answerData"] = null;
					}
					// The reply's "points" value is stored as total_points, and
					// chooseScript.updatePoints refreshes the display.
					if (al["evalUrlArgs"] != null)
					{
						print("uploadEval:" + URL_main_address + (string) al["evalUrlArgs"]);
						w = new WWW(URL_main_address + (string) al["evalUrlArgs"]);
						yield return w;
						print("reply:" + w.text);
						if (w.error != null || string.IsNullOrEmpty(w.text))
						{
							print("Error uploading evaluation. code:" + w.error);
							progressScript.closePanel();
							w.Dispose();
							w = null;
							onFailUpload();
							yield break;
						}
						JSONNode reply = JSON.Parse(w.text);
						PlayerPrefs.SetString("total_points", (string) reply["points"]);
						chooseScript.updatePoints();
						w.Dispose();
						al["evalUrlArgs"] = null;
					}
				}
			}
		}
		w = null;
		// Once every request has succeeded, the offline data is deleted and the screen returns to
		// online mode.
		onClick_DiscardOfflineMode();
	}
	
	/// <summary>
	/// Yes discards the offline data. No, or closing the dialog, keeps "FichasOffline", so the
	/// button still offers the upload again.
	/// </summary>
	public virtual void onFailUpload()
	{
		confirmScript.setLabelConfirm(LANG_SETTINGS.getText("txt_yes"));
		confirmScript.setLabelCancel(LANG_SETTINGS.getText("txt_no"));
		confirmScript.showMsg(LANG_SETTINGS.getText("txt_discard"), onClick_DiscardOfflineMode, null);
	}
	
	/// <summary>
	/// Deletes the offline root folder recursively and only logs a failure. The key is removed
	/// either way, so the next click offers a download.
	/// </summary>
	public virtual void removeOfflineData()
	{
		string folderLoc = GLOBALS.getWorksheetsOfflineRootFolder();
		try
		{
			if (Directory.Exists(folderLoc))
			{
				Directory.Delete(folderLoc, true);
				print("Deleted folder:" + folderLoc);
			}
		}
		catch (Exception ex)
		{
			print("Error deleting folder:" + folderLoc + ". " + ex);
		}
		PlayerPrefs.DeleteKey("FichasOffline");
	}
	
	public virtual void attemptDownloadWrap()
	{
		// Saves the selected year index before the download starts.
		PlayerPrefs.SetInt("years_dropdownValue", dataScript.years_dropdown.value);
		StartCoroutine(attemptDownload());
	}
	
	/// <summary>
	/// Needs worksheetData from onLoadFichas, since it is indexed directly. The first loop fetches
	/// questions for every worksheet. The second creates a folder per worksheet and saves the
	/// linked PDF, question images and alinea files. Only after both loops finish is the JSON
	/// saved, so a stop midway leaves no "FichasOffline" key.
	/// </summary>
	public virtual IEnumerator attemptDownload()
	{
		JSONNode ficha = new JSONClass();
		ficha["years"] = DDToJSON(dataScript.years_dropdown, dataScript.getIdYear());
		ficha["chapters"] = DDToJSON(dataScript.chapters_dropdown, dataScript.getIdChapter());
		ficha["themes"] = DDToJSON(dataScript.themes_dropdown, dataScript.getIdTheme());
		worksheetData["WorksheetInfo"] = ficha;
		progressScript.openPanel();
		int answers_total = 0;
		int questions_loaded = 0;
		userConfirm = UserConfirm.WAIT;
		for (int w = 0; w < getWorksheetCount(); w++)
		{
			progressScript.setProgress((float) w / getWorksheetCount());
			progressScript.setTitle(LANG_SETTINGS.getText("txt_downloading_worksheets") + "\n" + w + " / " + getWorksheetCount());
			print("uploadStatusA:" + uploadStatus);
			yield return StartCoroutine(getQuestions(getWorksheetData(w, "id_worksheet"), this.worksheetData["worksheets"][w]));
			// A failed or cancelled fetch shows the connection message, deletes any partial files
			// and stops.
			if (uploadStatus != UploadStatus.SUCCESS || this.worksheetData["worksheets"][w]["questions"] == null)
			{
				print("uploadStatusD:" + uploadStatus);
				chooseScript.confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet"), null);
				onFailDownload();
				yield break;
			}
			// For geocaching worksheets, an unparsable worksheet_activated counts as activated. A
			// deactivated one is removed, and w-- makes the worksheet that shifts into slot w get
			// fetched next.
			if (int.Parse(getWorksheetData(w, "difficulty")) == appConstants.WORKSHEET_DIFF_GEOCACHING)
			{
				bool worksheetActivated = true;
				if (!bool.TryParse(getWorksheetData(w, "worksheet_activated"), out worksheetActivated))
				{
					worksheetActivated = true;
				}
				if (!worksheetActivated)
				{
					this.worksheetData["worksheets"].Remove(w--);
					continue;
				}
			}
			// Sums question counts for the "x / y" title used in the second loop.
			answers_total += this.worksheetData["worksheets"][w]["questions"]["questions"].Count;
		}
		progressScript.openPanel();
		int worksheets_count = getWorksheetCount();
		// With 2 worksheets the unit is 0.5. If the second has 4 questions, each adds 0.125, so q
		// = 2 shows 0.5 + 0.25 = 0.75.
		float progressUnit = 1f / worksheets_count;
		string url;
		for (int w = 0; w < worksheets_count; w++)
		{
			progressScript.setProgress(progressUnit * w);
			string id_worksheet = getWorksheetData(w, "id_worksheet");
			string folderLoc = GLOBALS.setOfflineWorksheetId(id_worksheet);
			try
			{
				Directory.CreateDirectory(folderLoc);
				print(getWorksheetData(w, "worksheet_description") + ", Created folder:" + folderLoc);
			}
			catch (Exception ex)
			{
				print("Error creating folder:" + folderLoc + ". " + ex);
				// A worksheet whose folder can't be created is skipped, but it stays in the saved
				// JSON.
				continue;
			}
			bool link_only = false;
			// TryParse leaves link_only false when "link" is missing or not a boolean.
			bool.TryParse((string) this.worksheetData["worksheets"][w]["link"], out link_only);
			if (link_only)
			{
				url = URL_main_address + "get_worksheet_pdf_file?id_worksheet=" + id_worksheet;
				yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveLinkPDFFile(id_worksheet)));
				if (uploadStatus != UploadStatus.SUCCESS)
				{
					onClick_DiscardOfflineMode();
					yield break;
				}
			}
			int questions_count = this.worksheetData["worksheets"][w]["questions"]["questions"].Count;
			// Skipping here also keeps progressUnit / questions_count from dividing by zero.
			if (questions_count <= 0)
			{
				continue;
			}
			float progressUnitQs = progressUnit / questions_count;
			for (int q = 0; q < questions_count; q++)
			{
				progressScript.setTitle(LANG_SETTINGS.getText("txt_downloading_questions") + "\n" + (++questions_loaded) + " / " + answers_total);
				progressScript.setProgress((progressUnit * w) + (progressUnitQs * q));
				JSONNode qsData = this.worksheetData["worksheets"][w]["questions"]["questions"][q];
				print("qsData:" + qsData);
				JSONNode id_question = qsData["id_question"];
				url = URL_main_address + "get_question_image?idquestion=" + (string) id_question;
				yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveQuestionFile((string) id_question)));
				int alineas_count = qsData["alineas"].Count;
				for (int a = 0; a < alineas_count; a++)
				{
					JSONNode alData = qsData["alineas"][a];
					print("alData:" + alData);
					JSONNode id_alinea = alData["id_alinea"];
					// The key is read as spelled. bool.Parse needs the value to be "true" or
					// "false".
					if (bool.Parse((string) alData["exist_instrunctions"]))
					{
						url = URL_main_address + "get_alinea_file?idalinea=" + (string) id_alinea + "&whichfile=INSTRUCTIONS";
						yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveInstructionsFile((string) id_alinea)));
					}
					// Earlier answers are saved under the names attempUpload reads back.
					// Multi-image answers add "_i" to the file and image_number to the request.
					if (bool.Parse((string) alData["already_answered"]))
					{
						string what_type_open_answer = (string) alData["what_type_open_answer"];
						if (what_type_open_answer == "WRITE")
						{
							url = URL_main_address + "get_resolution_image?iduser=" + getIdUser() + "&idalinea=" + (string) id_alinea + "&what_todo=OPENANSWER&what_type_open_answer=WRITE";
							yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveAnswerFile((string) id_alinea)));
						}
						else if (what_type_open_answer == "UPLOAD_FILE")
						{
							url = URL_main_address + "get_resolution_image?iduser=" + getIdUser() + "&idalinea=" + (string) id_alinea + "&what_todo=OPENANSWER";
							yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveAnswerFile((string) id_alinea)));
						}
						else
						{
							int numImages = int.Parse((string) alData["number_images_resolution"]);
							for (int i = 1; i <= numImages; i++)
							{
								// Either flag selects MULTIPLECHOICE in the request; otherwise
								// OPENANSWER is sent.
								bool isMultipleChoice = bool.Parse((string) alData["is_multiple_question"]);
								if (!isMultipleChoice)
								{
									isMultipleChoice = bool.Parse((string) alData["is_true_false"]);
								}
								url = URL_main_address + "get_resolution_image?iduser=" + getIdUser() + "&idalinea=" + (string) id_alinea + "&what_todo=" + ((!isMultipleChoice) ? "OPENANSWER" : "MULTIPLECHOICE") + ((i <= 1) ? string.Empty : "&image_number=" + i);
								yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveAnswerFile((string) id_alinea) + ((i <= 1) ? string.Empty : "_" + i)));
							}
						}
					}
					if (bool.Parse((string) alData["exist_concise_video"]))
					{
						url = URL_main_address + "get_alinea_file?idalinea=" + (string) id_alinea + "&whichfile=CONCISE_VIDEO&make_statistics=TRUE&id_user=" + getIdUser();
						yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveConciseFile((string) id_alinea)));
					}
					if (bool.Parse((string) alData["exist_detailed_video"]))
					{
						url = URL_main_address + "get_alinea_file?idalinea=" + (string) id_alinea + "&whichfile=DETAILED_VIDEO&make_statistics=TRUE&id_user=" + getIdUser();
						yield return StartCoroutine(saveWWWBytes(url, GLOBALS.saveDetailedFile((string) id_alinea)));
					}
					// Checked once per alinea, after all its downloads, so it reflects only the
					// last saveWWWBytes call.
					if (uploadStatus != UploadStatus.SUCCESS)
					{
						onClick_DiscardOfflineMode();
						yield break;
					}
				}
			}
		}
		// The saved JSON includes WorksheetInfo and every fetched question. Its presence switches
		// onClick_OfflineMode to the upload path.
		PlayerPrefs.SetString("FichasOffline", worksheetData.ToString());
		print("FichasOffline:" + this.worksheetData.ToString());
		progressScript.closePanel();
		chooseScript.Start();
	}
	
	/// <summary>
	/// Deletes partial data but, unlike onClick_DiscardOfflineMode, leaves the UI and scripts as
	/// they are.
	/// </summary>
	private void onFailDownload()
	{
		removeOfflineData();
		progressScript.closePanel();
	}
	
	/// <summary>
	/// value is stored as a string and caption as the visible text; StartOffline reads only the
	/// caption back.
	/// </summary>
	private JSONNode DDToJSON(Dropdown DD, string id)
	{
		JSONNode ddJSON = new JSONClass();
		ddJSON["value"] = string.Empty + DD.value;
		ddJSON["caption"] = DD.captionText.text;
		ddJSON["id"] = id;
		return ddJSON;
	}
	
	/// <summary>
	/// Loops until success or cancel. After a failure it shows Try again/Cancel and polls once per
	/// frame while userConfirm is WAIT. Confirm sends the request again, and cancel leaves the loop
	/// with FAIL. If userConfirm is already CANCEL on entry, no request is made.
	/// </summary>
	private IEnumerator getQuestions(string id, JSONNode data)
	{
		while (userConfirm != UserConfirm.CANCEL)
		{
			string url = URL_main_address + "get_questions?idworksheet=" + id + "&iduser=" + getIdUser();
			WWW w = new WWW(url);
			yield return w;
			if (w.error != null || w.text == string.Empty)
			{
				print("get_Questions erro:" + w.error);
				data["questions"] = null;
				uploadStatus = UploadStatus.FAIL;
				userConfirm = UserConfirm.WAIT;
				confirmScript.setLabelConfirm(LANG_SETTINGS.getText("btn_try_again"));
				confirmScript.setLabelCancel(LANG_SETTINGS.getText("btn_cancel"));
				// An empty body shows the internet-connection message; any other failure shows the
				// server-down message.
				string text_message = (w.text == string.Empty) ? LANG_SETTINGS.getText("txt_confirm_internet") : LANG_SETTINGS.getText("txt_server_down");
				w.Dispose();
				confirmScript.showMsg(text_message, () => { userConfirm = UserConfirm.CONFIRM; }, () => { userConfirm = UserConfirm.CANCEL; });
				while (userConfirm == UserConfirm.WAIT)
				{
					yield return null;
				}
			}
			else
			{
				// Parsed questions go into the worksheet node passed in, not into a copy.
				data["questions"] = JSON.Parse(w.text);
				print("getQuestions:" + w.text);
				uploadStatus = UploadStatus.SUCCESS;
				w.Dispose();
				w = null;
				yield break;
			}
		}
		uploadStatus = UploadStatus.FAIL;
	}
	
	/// <summary>
	/// Same retry and cancel flow as getQuestions. A failed file write is only logged and still
	/// reports SUCCESS.
	/// </summary>
	private IEnumerator saveWWWBytes(string url, string fullPath)
	{
		while (userConfirm != UserConfirm.CANCEL)
		{
			WWW w = new WWW(url);
			yield return w;
			if (w.error != null || w.text == string.Empty)
			{
				print("error Url:" + url);
				print("error code:" + w.error);
				uploadStatus = UploadStatus.FAIL;
				userConfirm = UserConfirm.WAIT;
				confirmScript.setLabelConfirm(LANG_SETTINGS.getText("btn_try_again"));
				confirmScript.setLabelCancel(LANG_SETTINGS.getText("btn_cancel"));
				string text_message = (w.text == string.Empty) ? LANG_SETTINGS.getText("txt_confirm_internet") : LANG_SETTINGS.getText("txt_server_down");
				w.Dispose();
				confirmScript.showMsg(text_message, () => { userConfirm = UserConfirm.CONFIRM; }, () => { userConfirm = UserConfirm.CANCEL; });
				while (userConfirm == UserConfirm.WAIT)
				{
					yield return null;
				}
			}
			else
			{
				print("saveFile Path:" + fullPath);
				try
				{
					File.WriteAllBytes(fullPath, w.bytes);
				}
				catch (Exception ex)
				{
					print("saveFile failed. ex:" + ex);
				}
				uploadStatus = UploadStatus.SUCCESS;
				w.Dispose();
				w = null;
				yield break;
			}
		}
		uploadStatus = UploadStatus.FAIL;
	}
}
