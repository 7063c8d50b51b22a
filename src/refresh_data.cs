/*
 * Fills a cascade of four dropdowns (year, chapter, theme, worksheet). Years come from a JSON
 * string cached in PlayerPrefs, and each lower level is fetched over HTTP for the id selected one
 * level up. fill_in_year starts fill_in_chapter, which starts fill_in_theme, which starts
 * fill_in_worksheet; each one clears and refills its dropdown together with a parallel id array.
 * The year, chapter and theme indexes are stored in PlayerPrefs and restored only when the chain
 * runs with isStart true, while a user change re-runs the chain from the level below. Getters
 * expose the selected ids and the last worksheet JSON to other scripts.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;
using SimpleJSON;

[System.Serializable]
public class refresh_data : MonoBehaviour {

	/// <summary>
	/// Any dropdown may be null; in that case the matching fill method stops before touching its
	/// list or starting a request.
	/// </summary>
	public Dropdown years_dropdown, chapters_dropdown, themes_dropdown, worksheets_dropdown;
    /// <summary>
    /// Each id array runs parallel to its dropdown options, so option i of a dropdown maps to
    /// element i of its array, because description and id are pushed in the same loop pass.
    /// </summary>
    public UnityScript.Lang.Array id_year_array = new UnityScript.Lang.Array();
    public UnityScript.Lang.Array id_chapter_array = new UnityScript.Lang.Array();
    public UnityScript.Lang.Array id_theme_array = new UnityScript.Lang.Array();
    public UnityScript.Lang.Array id_worksheet_array = new UnityScript.Lang.Array();
    public UnityScript.Lang.Array id_assignment_array = new UnityScript.Lang.Array();
    public UnityScript.Lang.Array permission_edit_year = new UnityScript.Lang.Array();
    /// <summary>
    /// Only btnDashboard and btnChat are toggled in this class, in fill_in_chapter.
    /// </summary>
    public Button btnDashboard, btnChat, btnPeer, btnSelf;
    
    /// <summary>
    /// This is the default base for every request URL; Start replaces it with
    /// appConstants.ServerAddress() when that component is on the same object.
    /// </summary>
    private string URL_main_address = "http://203.0.113.10/app/";
	private appConstants GLOBALS;
	private LoadingEffect loadingEffectScript;
	private choose_worksheet scriptChooseWS;
	/// <summary>
	/// data is overwritten by every chapter, theme and worksheet response, so the getters read only
	/// worksheetData (set only by the worksheet fetch) and subjectData (the years payload).
	/// </summary>
	private JSONNode worksheetData, data, subjectData;
    private bool is_student;

	public void Awake() {
		// The loader is resolved in Awake so it exists before any fill coroutine changes
		// numImagesLoading.
		loadingEffectScript = GameObject.FindWithTag("LoadingEffect").GetComponent<LoadingEffect>();
	}

    // Use this for initialization
    public void Start() {
		hasStarted = true;
		GLOBALS = gameObject.GetComponent<appConstants>();
		if (GLOBALS != null)
			URL_main_address = GLOBALS.ServerAddress ();
		scriptChooseWS = gameObject.GetComponent<choose_worksheet>();
        // bool.Parse accepts only "True" or "False" in any letter case, so an unset key (empty
        // string) throws here before the chain starts.
        is_student = bool.Parse(PlayerPrefs.GetString("is_student"));
        // Passing true makes every level restore its saved index instead of resetting to 0.
        fill_in_year(true);
	}

    // Update is called once per frame
    public void Update() {

	}

	/// <summary>
	/// While editing, all present dropdowns are made non-interactive so the selection cannot change
	/// under the edit.
	/// </summary>
	public virtual void lockDropdowns(bool isEdit) {
		if (years_dropdown != null) years_dropdown.interactable = !isEdit;
		if (chapters_dropdown != null) chapters_dropdown.interactable = !isEdit;
		if (themes_dropdown != null) themes_dropdown.interactable = !isEdit;
		if (worksheets_dropdown != null) worksheets_dropdown.interactable = !isEdit;
	}

	/// <summary>
	/// Saving a year resets the stored chapter to 0, and that resets the stored theme to 0. For
	/// example, picking year 2 stores year=2, chapter=0, theme=0, so a restored lower index never
	/// points into another parent's list.
	/// </summary>
	public virtual void years_dropdown_save_state(int val) {
		PlayerPrefs.SetInt("choose_WS_YearValue", val);
		chapters_dropdown_save_state(0);
	}

	public virtual int years_dropdown_load_state() {
		return PlayerPrefs.GetInt("choose_WS_YearValue");
	}

	public virtual void chapters_dropdown_save_state(int val) {
		PlayerPrefs.SetInt("choose_WS_ChapValue", val);
		themes_dropdown_save_state(0);
	}

	public virtual int chapters_dropdown_load_state() {
		return PlayerPrefs.GetInt("choose_WS_ChapValue");
	}

	public virtual void themes_dropdown_save_state(int val) {
		PlayerPrefs.SetInt("choose_WS_ThemeValue", val);
	}

	public virtual int themes_dropdown_load_state() {
		return PlayerPrefs.GetInt("choose_WS_ThemeValue");
	}

	/// <summary>
	/// StartCoroutine runs fill_in_chapter right away up to its first yield, reading
	/// years_dropdown.value, which already holds val. The save happens afterwards and does not
	/// affect that fetch. With isStart false, the chapter and theme each go back to index 0.
	/// </summary>
	public virtual void my_years_dropdown_changed (int val) {
		print ("year Changed to:" + val);
		StartCoroutine(fill_in_chapter(false));
		years_dropdown_save_state (val);
	}

	public virtual void my_chapters_dropdown_changed (int val) {
        print("chapter Changed to:" + val);
		StartCoroutine(fill_in_theme(false));
		chapters_dropdown_save_state (val);
	}

	public virtual void my_themes_dropdown_changed (int val) {
        print("theme Changed to:" + val);
        StartCoroutine(fill_in_worksheet(false));
		themes_dropdown_save_state (val);
	}

	/// <summary>
	/// The worksheet choice is only logged; it is neither saved nor cascaded.
	/// </summary>
	public virtual void my_worksheets_dropdown_changed (int val) {
        print("worksheet Changed to:" + val);
    }

	[System.NonSerialized]
	public bool hasStarted = false;

	/// <summary>
	/// Invoked while the year dropdown's listeners are detached, right after its value is set.
	/// </summary>
	public System.Action callBack_YearDownloaded;

	/// <summary>
	/// isStart is an object and is turned into a bool with the Boo runtime, so any value that
	/// converts to true restores the saved indexes.
	/// </summary>
	public virtual void fill_in_year(object isStart) {
		if (years_dropdown == null)
			return;
        id_year_array.clear();
        years_dropdown.options.Clear();
        // No request is made for years; they come from a URL-escaped JSON string in PlayerPrefs
        // that is unescaped and then parsed.
        string backUpDADOS = PlayerPrefs.GetString("recebeDados");
		subjectData = JSON.Parse (WWW.UnEscapeURL(backUpDADOS));
        print("fill_year:" + backUpDADOS);
        string my_string=null;
        int my_coubter = subjectData["years"].Count;
        for (int i = 0; i < my_coubter; ++i)
        {
            my_string = (string)subjectData["years"][i]["year_description"];
            years_dropdown.options.Add(new Dropdown.OptionData(my_string));

            my_string = (string)subjectData["years"][i]["id_year"];
            id_year_array.push(my_string);
        }
        // Without isStart the year is reset to index 0.
        int my_anos = 0;
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(isStart))
            my_anos = years_dropdown_load_state ();
		// Listeners are swapped out so that setting value does not fire my_years_dropdown_changed.
		// That call would start a second chapter fetch and reset the saved chapter and theme. The
		// original listeners are restored after the callback.
		UnityEngine.UI.Dropdown.DropdownEvent backupEvent = years_dropdown.onValueChanged;
		years_dropdown.onValueChanged = new UnityEngine.UI.Dropdown.DropdownEvent();
		years_dropdown.value = my_anos;
		if (callBack_YearDownloaded != null)
			callBack_YearDownloaded ();
		years_dropdown.onValueChanged = backupEvent;
		years_dropdown.RefreshShownValue();
        
        // if there are no years, still we need to try and load chapters, themes, and worksheets list.
        StartCoroutine(fill_in_chapter(isStart));
	}

	public System.Action callBack_ChapterDownloaded;

	public virtual IEnumerator fill_in_chapter(object isStart) {
		if (chapters_dropdown == null)
			yield break;
        id_chapter_array.clear();
        chapters_dropdown.options.Clear();
        // This unbraced nested if stops only when there are years and the index is out of range (3
        // years, value 3). With zero years it continues: getIdYear returns null, which
        // concatenates as an empty year parameter.
        if (id_year_array.length > 0)
		if (years_dropdown.value >= id_year_array.length)
			yield break;
		object id_year = getIdYear();
		string URL = URL_main_address + "refreshform2?app=APP&year=" + id_year + "&iduser=" + getIdUser ();
		// The counter goes up just before the request and down right after it completes. Earlier
		// exits happen before the increment, so the counter stays balanced.
		++loadingEffectScript.numImagesLoading;
        WWW w = new WWW(URL);
		yield return w;
		--loadingEffectScript.numImagesLoading;
        print("fill_chap: " + URL);
		// A failure is either an error or an empty body. connectionError receives false when the
		// body is empty and true otherwise; the dropdown is left cleared.
		if (w.error != null || string.IsNullOrEmpty(w.text)) {
            print("fillChapter erro:" + w.error);
            //É NORMAL VIR VAZIO - NÃO HÁ CHAPTERS PARA CHORAR
            if (scriptChooseWS != null) {
                    bool server_down;
                    if (w.text == string.Empty) server_down = false; else server_down = true;

                    scriptChooseWS.connectionError(server_down);
            }

            w.Dispose();
			w = null;
			yield break;
		}
		data = JSON.Parse(WWW.UnEscapeURL(w.text));
		w.Dispose ();
		w = null;
		string my_string=null;
        int chapters_count = data["chapters"].Count;
			
		// int.Parse throws if id_group is missing or not numeric, which would end the coroutine
		// before any chapters are listed.
		int id_group = int.Parse(data ["id_group"]);
		PlayerPrefs.SetString ("total_points", data ["classification"]);
		PlayerPrefs.SetString ("id_group", "" + id_group);
		// Group details are read from the currently selected year entry of the cached years
		// payload, not from this response.
		PlayerPrefs.SetString ("teachername_group", getSubjectData ("teachername_group"));
		PlayerPrefs.SetString ("group_name", getSubjectData ("group_name"));
		PlayerPrefs.SetString ("id_teacher_group", getSubjectData ("id_teacher_group"));
		if (btnDashboard == null) { // geocaching: filtros adds this script without the buttons
		} else if (id_group == 0 || !is_student) {
			btnDashboard.gameObject.SetActive (false);
			btnChat.gameObject.SetActive (false);
		} else {
			btnDashboard.gameObject.SetActive (true);
			btnChat.gameObject.SetActive (true);
		}

        for (int i = 0; i < chapters_count; ++i)
        {
            my_string = (string)data["chapters"][i]["chapter_description"];
            chapters_dropdown.options.Add(new Dropdown.OptionData(my_string));

            my_string = (string)data["chapters"][i]["id_chapter"];
            id_chapter_array.push(my_string);
        }
        // The same restore, silence, callback and restore pattern as for years, with the chapter
        // state key.
        int my_chapters = 0;
        if (Boo.Lang.Runtime.RuntimeServices.ToBool(isStart))
            my_chapters = chapters_dropdown_load_state();
        UnityEngine.UI.Dropdown.DropdownEvent backupEvent = chapters_dropdown.onValueChanged;
        chapters_dropdown.onValueChanged = new UnityEngine.UI.Dropdown.DropdownEvent();

        chapters_dropdown.value = my_chapters;
		if (callBack_ChapterDownloaded != null)
			callBack_ChapterDownloaded ();
        chapters_dropdown.onValueChanged = backupEvent;
        chapters_dropdown.RefreshShownValue();

		// This continues the chain with the same isStart value, so a restore at start reaches
		// every level.
		StartCoroutine (fill_in_theme(isStart));

	}

	public System.Action callBack_ThemeDownloaded;

	public virtual IEnumerator fill_in_theme(object isStart) {
		if (themes_dropdown == null)
			yield break;
        id_theme_array.clear();
        themes_dropdown.options.Clear();
        
        // This has the same unbraced guard as the chapter step: it aborts only on an out-of-range
        // index within a non-empty list.
        if (id_chapter_array.length > 0)
		if (chapters_dropdown.value >= id_chapter_array.length)
			yield break;
        // With no chapters, no request is made and the theme list stays empty, but the refresh and
        // the worksheet step still run.
        if (id_chapter_array.length > 0) {

            object id_chapter = id_chapter_array[chapters_dropdown.value];
            string URL = URL_main_address + "refreshform3?app=APP&chapter=" + id_chapter + "&iduser=" + getIdUser();
            print("fill_in_theme:" + URL);
            ++loadingEffectScript.numImagesLoading;
            WWW w = new WWW(URL);
            yield return w;
            --loadingEffectScript.numImagesLoading;
            if (w.error != null || string.IsNullOrEmpty(w.text))
            {
                print(w.error);
                if (scriptChooseWS != null)
                {
                    bool server_down;
                    if (w.text == string.Empty) server_down = false; else server_down = true;

                    scriptChooseWS.connectionError(server_down);
                }
                w.Dispose();
                w = null;
                yield break;
            }
            data = JSON.Parse(WWW.UnEscapeURL(w.text));
            w.Dispose();
            w = null;
            string my_string=null;
            int theme_count = data["themes"].Count;
            for (int i = 0; i < theme_count; ++i)
            {
                my_string = (string)data["themes"][i]["theme_description"];
                themes_dropdown.options.Add(new Dropdown.OptionData(my_string));

                my_string = (string)data["themes"][i]["id_theme"];
                id_theme_array.push(my_string);
            }
            int my_theme = 0;
            if (Boo.Lang.Runtime.RuntimeServices.ToBool(isStart))
                my_theme = themes_dropdown_load_state();
            // Detaching listeners here keeps my_themes_dropdown_changed from starting another
            // worksheet fetch while the value is set.
            UnityEngine.UI.Dropdown.DropdownEvent backupEvent = themes_dropdown.onValueChanged;
            themes_dropdown.onValueChanged = new UnityEngine.UI.Dropdown.DropdownEvent();

            themes_dropdown.value = my_theme;
            if (callBack_ThemeDownloaded != null)
                callBack_ThemeDownloaded();
            themes_dropdown.onValueChanged = backupEvent;
        }
        themes_dropdown.RefreshShownValue();
		StartCoroutine (fill_in_worksheet(isStart));
	}

	/// <summary>
	/// Without a worksheet dropdown, the theme id goes to choose_worksheet.fill_in_worksheet
	/// instead; getIdTheme returns null when there are no themes.
	/// </summary>
	public virtual IEnumerator fill_in_worksheet(object isStart) {
		if (worksheets_dropdown == null) {
			if (scriptChooseWS != null)
				StartCoroutine (scriptChooseWS.fill_in_worksheet (getIdTheme ()));
			yield break;
		}
        id_worksheet_array.clear();
        id_assignment_array.clear();
        worksheets_dropdown.options.Clear();
        
        // With no themes, the worksheet dropdown is only cleared and refreshed; no request is
        // made.
        if (id_theme_array.length > 0) {
		object id_theme = id_theme_array [themes_dropdown.value];
		string flag_avaliarOutros = PlayerPrefs.GetString ("avaliarOutros");
			string URL = URL_main_address + "refreshform4?app=APP&theme=" 
			+ id_theme 
			+ "&iduser=" + getIdUser();
        // The peer-evaluation parameter is added whenever the flag is anything but exactly "true",
        // including when it is unset.
        if (flag_avaliarOutros != "true")
            URL += "&what_todo=PEER_EVALUATION";

        ++loadingEffectScript.numImagesLoading;
		WWW w = new WWW(URL);
		yield return w;
		--loadingEffectScript.numImagesLoading;
		if (w.error != null || string.IsNullOrEmpty(w.text)) {
			print(w.error);
			if (scriptChooseWS != null)
			{
				bool server_down;
				if (w.text == string.Empty) server_down = false; else server_down = true;

				scriptChooseWS.connectionError (server_down);
			}
			w.Dispose ();
			w = null;
			yield break;
		}

        data = JSON.Parse(WWW.UnEscapeURL(w.text));
        // This response is also kept in worksheetData so the getters still see it after later
        // fetches overwrite data.
        worksheetData=JSON.Parse(WWW.UnEscapeURL(w.text));
        print("fill_worksht_UnEscape:" + WWW.UnEscapeURL(w.text));
        w.Dispose();
		w = null;
		
		string my_string=null;
        int worksheet_count = data["worksheets"].Count;
        for (int i = 0; i < worksheet_count; ++i)
        {
         
            my_string = (string)data["worksheets"][i]["worksheet_description"];
            worksheets_dropdown.options.Add(new Dropdown.OptionData(my_string));

            my_string = (string)data["worksheets"][i]["id_worksheet"];
            id_worksheet_array.push(my_string);


            // The assignment id is pushed alongside the worksheet id, keeping both arrays aligned
            // with the options.
            my_string = (string)data["worksheets"][i]["id_assignment"];
            id_assignment_array.push(my_string);

        }

        // The worksheet index always goes back to 0, is never persisted, and listeners are not
        // detached, so my_worksheets_dropdown_changed may fire here.
        worksheets_dropdown.value = 0;
        }
        worksheets_dropdown.RefreshShownValue();
	}

	public virtual String getIdUser() {
		return PlayerPrefs.GetString ("current_id_user");
	}
    public virtual String getIdYear() {
        // Returns null when the year list is empty; otherwise the element at the dropdown index is
        // converted to a string by the Boo runtime. The other id getters follow the same pattern.
        object id = id_year_array.length > 0 ? id_year_array[years_dropdown.value] : null;
       return (String)(id as String ?? Boo.Lang.Runtime.RuntimeServices.Coerce(id, typeof(String)));
    }
    public virtual String getIdChapter() {
        object id = id_chapter_array.length > 0 ? id_chapter_array[chapters_dropdown.value] : null;
        return (String)(id as String ?? Boo.Lang.Runtime.RuntimeServices.Coerce(id, typeof(String)));
    }
    public virtual String getIdTheme() {

        object id = id_theme_array.length > 0 ? id_theme_array[themes_dropdown.value] : null;
        return (String)(id as String ?? Boo.Lang.Runtime.RuntimeServices.Coerce(id, typeof(String)));
    }
    public virtual String getIdWorksheet() {
        object id = id_worksheet_array.length > 0 ? id_worksheet_array[worksheets_dropdown.value] : null;
        return (String)(id as String ?? Boo.Lang.Runtime.RuntimeServices.Coerce(id, typeof(String)));
    }
    /// <summary>
    /// Reads key from the selected year entry and returns an empty string when years were never
    /// parsed or the node compares equal to null.
    /// </summary>
    public virtual String getSubjectData(String key) {
		if (subjectData == null)
			return string.Empty;
		JSONNode value = subjectData["years"][years_dropdown.value][key];
		return (value == null) ? string.Empty : (String)value;
	}

	public virtual JSONNode getWorksheetData() {
		return worksheetData;
	}

	public virtual string getWorksheetData(string key) {
		if (worksheetData == null)
			return string.Empty;
		// Indexes by the worksheet dropdown's current selection.
		JSONNode value = worksheetData["worksheets"][worksheets_dropdown.value][key];
		return (value == null) ? string.Empty : (String)value;
	}

	/// <summary>
	/// Takes an explicit index so callers can walk every worksheet together with getWorksheetCount.
	/// </summary>
	public virtual string getWorksheetData(int val, string key) {
		if (worksheetData == null)
			return string.Empty;
		JSONNode value = worksheetData["worksheets"][val][key];
		return (value == null) ? string.Empty : (String)value;
	}

	public virtual int getWorksheetCount() {
		// Returns 0 before any worksheet response has been parsed.
		return (worksheetData != null) ? worksheetData["worksheets"].Count : 0;
	}

	/// <summary>
	/// Returns the selected year index exactly as getIndexYear does; it changes nothing.
	/// </summary>
	public virtual int setIndexYear() {
		return years_dropdown.value;
	}

	public virtual int getIndexYear() {
		return years_dropdown.value;
	}
}
