/*
 * Drives three cascading filter dropdowns (year, chapter, theme) and fetches the matching
 * worksheet list for the current choice. Awake adds a refresh_data component, hands it the
 * dropdowns and the download callbacks, and registers its own change handlers after the
 * refresh_data ones. Each time a dropdown list is downloaded, an "all" option is appended as the
 * last entry and selected. Each change handler then picks the most specific filter that is not
 * "all" and starts the matching Refreshform coroutine. Each coroutine passes the response's
 * "worksheets" node to the callback set with setOnChangeFiltros_CallBack.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Events;




	[System.Serializable]
	public class filtros : MonoBehaviour {

		/// <summary>
		/// Not serialized, so Unity never saves an inspector value for it; Awake replaces it when
		/// an appConstants component is present.
		/// </summary>
		[System.NonSerialized]
		public string URL_main_address = "http://203.0.113.10/milageap/";
		[System.NonSerialized]
		public appConstants MILAGE_GLOBALS;		
		refresh_data datascript;
		language LANG_SETTINGS;
		
		public Dropdown yearDD;		
		public Dropdown chapterDD;		
		public Dropdown themeDD;
        
		SimpleJSON.JSONNode data;	
		/// <summary>
		/// Separate from data so the all-subjects result is kept apart from the year, chapter and
		/// theme results.
		/// </summary>
		SimpleJSON.JSONNode dataRefreshform1;
		/// <summary>
		/// Receives the "worksheets" node after each successful download; when it is null, results
		/// are parsed but not delivered.
		/// </summary>
		System.Action<SimpleJSON.JSONNode> onChangeFiltros_CB;

		public void Awake ()
		{
			MILAGE_GLOBALS = GetComponent<appConstants>();
			if (MILAGE_GLOBALS != null)
			URL_main_address = MILAGE_GLOBALS.ServerAddress();
			
			datascript = gameObject.AddComponent<refresh_data>();
			datascript.years_dropdown = yearDD;
			datascript.chapters_dropdown = chapterDD;
			datascript.themes_dropdown = themeDD;

			// These are registered before the handlers below, so refresh_data sees each change
			// first.
			yearDD.onValueChanged.AddListener(datascript.my_years_dropdown_changed);
			chapterDD.onValueChanged.AddListener(datascript.my_chapters_dropdown_changed);
			themeDD.onValueChanged.AddListener(datascript.my_themes_dropdown_changed);
			
			yearDD.onValueChanged.AddListener(_ => OnChange_yearDD());
			chapterDD.onValueChanged.AddListener(_ => OnChange_chapterDD());
			themeDD.onValueChanged.AddListener(_ => OnChange_themeDD());

			datascript.callBack_YearDownloaded = OnYearDownloaded;
			datascript.callBack_ChapterDownloaded = OnChapterDownloaded;
			datascript.callBack_ThemeDownloaded = OnThemeDownloaded;
			// Chapter and theme start hidden and are shown only once a specific year or chapter is
			// chosen.
			themeDD.gameObject.SetActive(false);
			chapterDD.gameObject.SetActive(false);

		}

		public void Start ()
		{
			// OnYearDownloaded and the other download callbacks read LANG_SETTINGS, so they depend
			// on Start having run.
			LANG_SETTINGS = GetComponent<language>();

		}

		public void Update(){}

		public void OnChange_yearDD  ()
		{
			print ("OnChange_yearDD");
			// The last option is the "all" entry appended by OnYearDownloaded; choosing it hides
			// chapter and theme and queries every subject.
			bool isTodosChosen = (yearDD.value == yearDD.options.Count - 1);
			chapterDD.gameObject.SetActive(!isTodosChosen);
			if(isTodosChosen){
				themeDD.gameObject.SetActive(false);
				StartCoroutine(Refreshform1Download());
			}
			else{
				StartCoroutine(Refreshform2Download());
			}
		}
		
		public void OnChange_chapterDD ()
		{
			print ("OnChange_chapterDD");
			bool isTodosChosen = (chapterDD.value == chapterDD.options.Count - 1);

			// An empty chapter list counts like "all": theme stays hidden and the year-level query
			// runs instead.
			themeDD.gameObject.SetActive(!isTodosChosen && chapterDD.options.Count != 0);
			if (!isTodosChosen && chapterDD.options.Count!=0 ) {
				StartCoroutine(Refreshform3Download());
			} else {
				StartCoroutine(Refreshform2Download());
			}
            
		}
		
		public void OnChange_themeDD ()
		{
			print ("OnChange_themeDD");
			// Choosing "all" for theme widens the query to the selected chapter.
			if (themeDD.value != themeDD.options.Count - 1) {
				StartCoroutine(Refreshform4Download());
			} else {
				StartCoroutine(Refreshform3Download());
			}

		}
		
		public void OnYearDownloaded(){  
			// Appends the localized "all" option, selects it and runs the handler, so a new list
			// starts on the widest filter for that level.
			yearDD.options.Add(new Dropdown.OptionData(LANG_SETTINGS.txt_dd_opTodos));
			yearDD.value = yearDD.options.Count - 1;
			OnChange_yearDD ();
		}
		public void OnChapterDownloaded(){  
			chapterDD.options.Add(new Dropdown.OptionData(LANG_SETTINGS.txt_dd_opTodos));
			chapterDD.value = chapterDD.options.Count - 1;
			OnChange_chapterDD ();
		}
		public void OnThemeDownloaded(){  
			themeDD.options.Add(new Dropdown.OptionData(LANG_SETTINGS.txt_dd_opTodos));
			themeDD.value = themeDD.options.Count - 1;
			OnChange_themeDD ();
		}
		

		public string getIdUser(){
			return PlayerPrefs.GetString("current_id_user");
		}

		public IEnumerator Refreshform1Download ()
		{
			string user_email =  PlayerPrefs.GetString("user_email");
			string user_password = PlayerPrefs.GetString("user_password");
			// Only the email is placed in the query string, escaped; the password goes in the POST
			// form below.
			string URL = URL_main_address + "refresh_form_subjects?email="+WWW.EscapeURL(user_email)+"&geocaching=ALL&app=APP";
			WWWForm form = new WWWForm();
			form.AddField("pass", user_password);
			
			print ("Refreshform1Download= "+URL_main_address + "refresh_form_subjects?email="+WWW.EscapeURL(user_email)+"&geocaching=ALL&app=APP");
			WWW w = new WWW(URL, form);
			yield return w;
			
			if(w.error != null)
			{
				print(w.error);
				yield break;
			}

			print("dataRefreshform1 = "+w.text);
			// The body is URL-unescaped before JSON parsing; the other three downloads do the
			// same.
			dataRefreshform1=SimpleJSON.JSON.Parse(WWW.UnEscapeURL(w.text));
			if(onChangeFiltros_CB!=null)
            	onChangeFiltros_CB(GetWorksheets(dataRefreshform1));
		}
		
		public IEnumerator Refreshform2Download ()
		{
			// The year id comes from refresh_data, which tracks the current dropdown selection.
			string URL = URL_main_address + "refreshform2?year="+datascript.getIdYear()+"&iduser="+getIdUser()+"&geocaching=ALL&app=APP";
			WWW w = new WWW(URL);
			yield return w;
			if(w.error != null)
			{
				print(w.error);
				yield break;
			}
			data=SimpleJSON.JSON.Parse(WWW.UnEscapeURL(w.text));
			print("Refreshform2Download"+URL);
			if(onChangeFiltros_CB!=null)
            	onChangeFiltros_CB(GetWorksheets(data));
		}

		public IEnumerator Refreshform3Download ()
		{

			string URL = URL_main_address +"refreshform3?chapter="+datascript.getIdChapter()+"&iduser="+getIdUser()+"&geocaching=ALL&app=APP";
			WWW w = new WWW(URL);
			yield return w;
			print("Refreshform3Download: url = "+URL);
			if(w.error != null)
			{
				print(w.error);
				yield break;
			}
			data=SimpleJSON.JSON.Parse(WWW.UnEscapeURL(w.text));
			if(onChangeFiltros_CB!=null)
            	onChangeFiltros_CB(GetWorksheets(data));
		}


		public IEnumerator Refreshform4Download ()
		{
			string URL = URL_main_address + "refreshform4?theme="+datascript.getIdTheme()+"&iduser="+getIdUser()+"&geocaching=ALL&app=APP";
			WWW w = new WWW(URL);
			yield return w;
			if(w.error != null)
			{
				print(w.error);
				yield break;
			}
			data=SimpleJSON.JSON.Parse(WWW.UnEscapeURL(w.text));
			print("Refreshform4Download");
			if(onChangeFiltros_CB!=null)
            	onChangeFiltros_CB(GetWorksheets(data));
		}

		// returns data["worksheets"]
		public SimpleJSON.JSONNode GetWorksheets (SimpleJSON.JSONNode data) {
			if (data != null) {
				return data ["worksheets"];
			} else {
				return null;
			}
            
		}

		/// <summary>
		/// Replaces any earlier callback, so only one listener receives results at a time.
		/// </summary>
		public void setOnChangeFiltros_CallBack(System.Action<SimpleJSON.JSONNode> func)
		{
            onChangeFiltros_CB = func;
		}
	}
