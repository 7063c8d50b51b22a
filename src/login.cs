/*
 * Runs the login screen. At start it syncs the interface language with the server, looks up an
 * IP-based location, and logs in automatically when saved credentials exist. Login posts the
 * password, keeps the parsed reply in data, and aposLogin stores the profile in PlayerPrefs and
 * routes the user: to the privacy panel, to the e-mail validation panel, or to one of two scenes
 * depending on whether the reply lists any years. Most network coroutines raise
 * loadingEffectScript.numImagesLoading while waiting and show the same connection message through
 * confirmScript on an error or empty reply.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;

using SimpleJSON;


[System.Serializable]
public class login : MonoBehaviour {


	/// <summary>
	/// Parsed reply of the last successful Login, or null before one. aposLogin and setPolicy both
	/// read it, so setPolicy only works after a login has filled it.
	/// </summary>
	private JSONNode data;
	
	
	/// <summary>
	/// Awake replaces this value with CONSTANTS.ServerAddress(). Endpoint names are appended
	/// directly with no separator, so the address must end with a slash.
	/// </summary>
	private string URL_main_address = "http://203.0.113.10/milageapp/";
	private string URL_secondary_address = "http://203.0.113.11/milageapp2/";
	
	
	/// <summary>
	/// Fallback text passed with the key "txt_confirm_internet" to LANG_SETTINGS.getText for the
	/// connection-failure message.
	/// </summary>
	public string txt_confirm_internet;
	
	public string txt_ok;
	
	private language LANG_SETTINGS;
	private appConstants CONSTANTS;
	public InputField email;
	public InputField password;

	private string user_email;
	private string user_password;

	public RawImage imgLoginWarning;
	public Image warningFalse;
	public Image warningTrue;

	public Text txtWarning;

	public Button t_btn_registar;
	public Button t_Button_entrar;
	public InputField t_InputField_email;
	public InputField t_InputField_password;

	public InputField if_email;

	/// <summary>
	/// Both values come from the teacher node in aposLogin: the account e-mail and the code the
	/// server expects. sendEmail reads them, so they stay null until a login succeeds.
	/// </summary>
	private string emailValidateState;
	private string codeValidateEmail;
	public GameObject panelValidateAccount;
	public GameObject panelforgotPassword;
	public GameObject panelPrivacyUpdate;
	public Button btnValidateAccount;
	public Button btnForgotValidateCode;
	public InputField inputFieldValidateCode;
	public Text txtValidateEmail;
	public InputField InputFieldValidateCode;

	public confirmation confirmScript;

	private LoadingEffect loadingEffectScript;
	
	
	public virtual void Awake () {
		
		// FindWithTag returns null when no object in the scene carries the LoadingEffect tag, and
		// the GetComponent call on that null then throws.
		loadingEffectScript = (LoadingEffect) GameObject.FindWithTag("LoadingEffect").GetComponent("LoadingEffect");
		LANG_SETTINGS = (language) GetComponent("language"); 
		CONSTANTS = (appConstants) GetComponent("appConstants"); 
		// Setting the address in Awake ensures it is ready before Start's coroutines build request
		// URLs.
		URL_main_address = CONSTANTS.ServerAddress();
		// The validation panel and both warning icons start hidden. Later code turns them on only
		// as needed.
		setActive_GameObjects();
	}


	public virtual  void setActive_GameObjects () {
		panelValidateAccount.SetActive(false);
		warningTrue.gameObject.SetActive(false);
		warningFalse.gameObject.SetActive(false);
	}


	public virtual  void Update () {
		
		// On Android, Unity reports the back button as KeyCode.Escape, so back quits the app from
		// this screen.
		if( Input.GetKeyDown( KeyCode.Escape) ) {
			Application.Quit();
		}
	}

	public virtual  IEnumerator Start () {
		string saved_user_email = PlayerPrefs.GetString("user_email");
		string language = PlayerPrefs.GetString("language_labels_app");
		print("LANGUAGE = " + language);
		// Downloads the labels for the system language when none are stored, or when nobody is
		// logged in and the stored language differs from the system one. For example, stored
		// "English", email "logout" and system "French" downloads French. Otherwise only the
		// server time stamp is checked.
		if (language==string.Empty || ((saved_user_email=="logout" || saved_user_email == string.Empty ) && language != Application.systemLanguage.ToString()) ) {
			yield return StartCoroutine(setApplicationLanguage(Application.systemLanguage.ToString()));
			// The language component is reset and restarted only after the download finishes, so
			// it starts once langData has been saved.
			LANG_SETTINGS.cleanData();
			LANG_SETTINGS.Start();
		} else {
			// This call sets update_language to "true" only when the server's time stamp differs
			// from the stored one. A failed request sets it to "false".
			yield return StartCoroutine(updateContentApplicationLanguage(language));
			print("updateContentApplicationLanguage === "  + PlayerPrefs.GetString("update_language") )  ;
			if  (PlayerPrefs.GetString("update_language")== "true" ) {
				yield return StartCoroutine(setApplicationLanguage(language));
				LANG_SETTINGS.cleanData();
				LANG_SETTINGS.Start();
			}
			
		}
		// The location is looked up before the auto-login below, so ipAddress is already in
		// PlayerPrefs when Login builds its URL.
		yield return StartCoroutine(fillMyLocation());
		PlayerPrefs.SetString("prevScene",SceneManager.GetActiveScene().name);
		
		
		string saved_password =PlayerPrefs.GetString("user_password");
		
		// "logout" acts as a marker for no session. Auto-login runs only when both saved values
		// are neither empty nor that marker.
		if((saved_user_email!="logout") && (saved_password!="logout") &&(saved_user_email!=string.Empty) && (saved_password != string.Empty))
		{
			// Chained assignment fills the field Login reads and the visible input at once.
			user_email = t_InputField_email.text=saved_user_email ;
			user_password = t_InputField_password.text=saved_password ;
			StartCoroutine(Login());
		}

	}


	
	public virtual  IEnumerator fillMyLocation () {
		var w = new WWW("ip-api.com/json");
		yield return w;
		// On a transport error only a log is written, and any previously stored gpsAddress and
		// ipAddress stay as they were.
		if (w.error!=null) {
			Debug.Log (w.error);
		} else {
			print("fillMyLoc:" + w.text);
			JSONNode data;
			data=JSON.Parse(w.text);
			// Concatenating with an empty string turns the JSON node into its string value. A
			// missing status therefore compares as unequal, and the placeholders are stored.
			if (string.Equals (string.Empty + data["status"], "success")) {
				PlayerPrefs.SetString("gpsAddress",data["lat"]+","+data["lon"]);
				PlayerPrefs.SetString("ipAddress",data["query"]);
			} else {
				PlayerPrefs.SetString("gpsAddress","0,0");
				PlayerPrefs.SetString("ipAddress","0.0.0.0");
			}
		}


	}

	
	public virtual  void onChange_inputFieldValidate () {
		// Runs on each edit, keeping the typed code trimmed and upper-case.
		inputFieldValidateCode.text = inputFieldValidateCode.text.Trim().ToUpper();
	}

	public virtual  void onChange_inputField_email () {
		
		// The key holds the e-mail that last received the "validate your e-mail" reply. Clearing
		// the field or typing a different address hides the validation panel.
		if ( t_InputField_email.text == string.Empty || PlayerPrefs.GetString("t_InputField_email") != t_InputField_email.text ) {
			panelValidateAccount.SetActive(false);
		}
	}

	public virtual  void OnClickLogin () {
		// Trimming means input made only of spaces counts as empty and gets the empty-fields
		// warning.
		user_email = t_InputField_email.text.Trim();
		user_password = t_InputField_password.text.Trim();

		if(user_email!=string.Empty && user_password!=string.Empty)
			StartCoroutine(Login());
		else
		{
			txtWarning.text = LANG_SETTINGS.warning_emptyfields;
			imgLoginWarning.gameObject.SetActive(true);
			warningFalse.gameObject.SetActive(true);
			warningTrue.gameObject.SetActive(false);
			StartCoroutine(disable_imgLoginWarning());
		}

	}

	public virtual  string getTimeStamp () {
 		System.DateTime CurrentTime = System.DateTime.Now;
		// Uses local time. Month through second are zero-padded, so 3 becomes 03, while the year
		// keeps all its digits.
		return String.Format("{0:D2}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2}", CurrentTime.Year, CurrentTime.Month, CurrentTime.Day, CurrentTime.Hour, CurrentTime.Minute, CurrentTime.Second);
	}


	public virtual  string getIdUser () {
		return PlayerPrefs.GetString("current_id_user");
	}


	public virtual  IEnumerator Login () {
		// The e-mail and context values travel in the query string. The password goes only in the
		// POST form body.
		string URL = URL_main_address + "refresh_form_subjects?email=" + WWW.EscapeURL(user_email) + "&version=7.26&app=APP_ANDROID" + "&timestamp=" + WWW.EscapeURL(getTimeStamp()) + "&gps_location=" + PlayerPrefs.GetString("gpsLocation") + "&ip_address=" + WWW.EscapeURL(PlayerPrefs.GetString("ipAddress"))+ "&http_main=" + PlayerPrefs.GetString("url_main_address") + "&http_secondary=" + PlayerPrefs.GetString("url_secondary_address");
		print("login: url = " + URL_main_address + "refresh_form_subjects?email=" + user_email);
		WWWForm form = new WWWForm();
		form.AddField("pass", user_password);
		// The counter is raised before the wait and lowered right after it, before any exit, so
		// every path leaves it balanced.
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading + 1;
		var w = new WWW(URL, form);
		yield return w;
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading - 1;
		// On failure the request is disposed and the coroutine ends. aposLogin never runs, and
		// data keeps whatever it held before.
		if (w.error!=null || string.IsNullOrEmpty(w.text)) {
			print(w.error);			
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );
			w.Dispose();
			w=null;
			yield break;
		}else{
			// The raw reply is stored in PlayerPrefs under recebeDados before it is parsed into
			// data.
			PlayerPrefs.SetString("recebeDados",w.text);
			data=JSON.Parse(w.text) ;
			print ("teacherData:" + data["teacher"].ToString());			
		}
		w.Dispose();
		w=null;
		// aposLogin runs as its own coroutine and is not awaited, so Login ends at once.
		StartCoroutine(aposLogin());
	}

	public virtual  void onClick_SubmitPrivacy () {
		StartCoroutine(setPolicy());
	}

	public virtual  IEnumerator setPolicy () {

		// The request sends SET for the id of the teacher in the last login reply.
		string setPolicyUrl = URL_main_address + "privacy_policy?what_todo=SET&id_user=" + data["teacher"]["id_teacher"];
		var p = new WWW(setPolicyUrl);
		yield return p;
		if (p.error != null || string.IsNullOrEmpty(p.text)) {
			Debug.Log (p.error);
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );
			yield break;
		}
		// An empty years array sends the user to aderir_disciplina_ou_grupo; otherwise to
		// choose_worksheet. aposLogin and loginFirstTime route the same way.
		int years_count = data["years"].Count;
		if (years_count == 0) {
			SceneManager.LoadScene("aderir_disciplina_ou_grupo");	
		} else {
			SceneManager.LoadScene("choose_worksheet");	
		}
	}



	public virtual  IEnumerator aposLogin () {
		// Only the exact string "Ok" counts as success. Any other value, or a missing one, falls
		// through to the warning_login message.
		string status = string.Empty + data["teacher_status"];
		if(status=="Ok"){
			((Privacy)panelPrivacyUpdate.GetComponentInChildren(typeof(Privacy))).setLang(data["teacher"]["application_language"]);

			// Each JSON node converts implicitly to its string value when written to PlayerPrefs.
			PlayerPrefs.SetString("total_points"      , data["classification"]);
			PlayerPrefs.SetString("current_id_user"	   , data["teacher"]["id_teacher"])	;			
			PlayerPrefs.SetString("country_name"        , data["teacher"]["country_name"])	;		
			PlayerPrefs.SetString("app_language"	   , data["teacher"]["code_country"]);
			PlayerPrefs.SetString("current_username"   , data["teacher"]["nickname"]);
			PlayerPrefs.SetString("current_id_school"  , data["teacher"]["id_school"]);
			PlayerPrefs.SetString("geocaching" 			, data["teacher"]["geocaching"]);	
			PlayerPrefs.SetString("exams" 				, data["teacher"]["exams"]);	
			PlayerPrefs.SetString("is_student" 				, data["teacher"]["is_student"]);	
			print("is_student" + data["teacher"]["is_student"]);	
			
			
			string language_labels_app = PlayerPrefs.GetString("language_labels_app")  ;

			print("Language LABELS APP = " + language_labels_app);

			// Labels are downloaded only when the account's language differs from the one
			// currently stored.
			if ( language_labels_app == data["teacher"]["application_language"] ) {
				print("Mesma lingua, não faz nada") ;
			} else {
				yield return StartCoroutine(setApplicationLanguage(data["teacher"]["application_language"]));
				// The key is written here as well, so it follows the account even when the
				// download failed and setApplicationLanguage did not save it.
				PlayerPrefs.SetString("language_labels_app", data["teacher"]["application_language"]);
				LANG_SETTINGS.cleanData();
				LANG_SETTINGS.Start();
			}


			PlayerPrefs.SetString("TeacherData", data["teacher"].ToString());
			this.gameObject.AddComponent<TeacherData>().cleanData();

			
			// The validated flag is compared as text, so only "true" passes.
			string emailToValidate = string.Empty + data["teacher"]["validated"]; 
			codeValidateEmail = string.Empty + data["teacher"]["code_validate_email"]; 
			emailValidateState = string.Empty + data["teacher"]["email"]; 
			
			print("teacher_name:" + data["teacher"]["teacher_name"]);
			print("teacher_status:" + data["teacher_status"]);
			
			PlayerPrefs.SetString("scene_chooseWorksheet_openFirstTime","login");
			// Credentials are saved only after a successful status, which lets Start log in
			// automatically next time.
			PlayerPrefs.SetString("user_email", user_email);
			PlayerPrefs.SetString("user_password", user_password);
			print("userlogin:" + user_email);
			
			print("EmailToValidate:" +emailToValidate );
			
			if (emailToValidate == "true" ){
				// A validated account whose policy flag is "false" sees the privacy panel first.
				// Submitting it runs setPolicy, which then routes by years.
				if(string.Empty + data["teacher"]["policy"]=="false"){
					panelPrivacyUpdate.SetActive(true);
				}else{			
					int years_count = data["years"].Count;
					if (years_count == 0) {
						SceneManager.LoadScene("aderir_disciplina_ou_grupo");	
					} else {
						SceneManager.LoadScene("choose_worksheet");	
					}
				}
			} else {
				// Remembered so onChange_inputField_email can hide the panel once the user types a
				// different address.
				PlayerPrefs.SetString("t_InputField_email", t_InputField_email.text);
				txtWarning.text = string.Empty + LANG_SETTINGS.validate_email;
				imgLoginWarning.gameObject.SetActive(true);
				warningFalse.gameObject.SetActive(true);
				warningTrue.gameObject.SetActive(false);
				StartCoroutine(disable_imgLoginWarning());
				panelValidateAccount.SetActive(true);
				// These keys let loginFirstTime log in again after the code is accepted, without
				// reading the input fields.
				PlayerPrefs.SetString("user_emailValidate", user_email);
				PlayerPrefs.SetString("user_passwordValidate", user_password);
				
			}
			
		}else{
			print("status is not ok");
			txtWarning.text = string.Empty + LANG_SETTINGS.warning_login;
			imgLoginWarning.gameObject.SetActive(true);
			warningFalse.gameObject.SetActive(true);
			warningTrue.gameObject.SetActive(false);
			StartCoroutine(disable_imgLoginWarning());
		}
	}

	public virtual  void close_app () {
		Application.Quit();
	}

	public virtual  void registration_onClick () {	
		PlayerPrefs.SetString("prevScene","login");
		SceneManager.LoadScene("registration");
	}
	
	
	public virtual  IEnumerator updateContentApplicationLanguageMakeCallServer (string language) {

		string local_time_stamp = PlayerPrefs.GetString("language_time_stamp");
		print("local_time_stamp = " + local_time_stamp);
		// GET_STAMP asks only for the language's time stamp, not the full label set.
		string url = URL_main_address + "translate_language?language=" + language + "&what_todo=GET_STAMP";
		print("url" + url);	
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading + 1;
		var w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading - 1;
		if (w.error!=null ||  w.text == string.Empty ) {
			Debug.Log (w.error);			
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );
			
			// Storing "false" on failure makes Start skip the full label download.
			PlayerPrefs.SetString("update_language",  "false");
		}else{
			// The reply is URL-unescaped before parsing, unlike the other replies in this class.
			JSONNode data_language = JSON.Parse(WWW.UnEscapeURL(w.text));
			string server_language_time_stamp = data_language["time_stamp"];
			print("sever_language_time_stamp = " + server_language_time_stamp);
			
			print(server_language_time_stamp != local_time_stamp);
			// Any difference counts, not only a newer stamp. The new stamp is stored now, before
			// Start downloads the labels.
			if (server_language_time_stamp != local_time_stamp)
			{
				PlayerPrefs.SetString("language_time_stamp", server_language_time_stamp);
				PlayerPrefs.SetString("update_language",  "true");
			}else{
				PlayerPrefs.SetString("update_language",  "false");
			}
		}		
	}
	
	public virtual  IEnumerator updateContentApplicationLanguage (string language) {
		yield return StartCoroutine(updateContentApplicationLanguageMakeCallServer(language));
	}

	/// <summary>
	/// On success it stores both the full reply and the language code. On failure neither key
	/// changes.
	/// </summary>
	public virtual  IEnumerator setApplicationLanguage (string language) {
		string url = URL_main_address + "translate_language?language=" + language;
		print("url" + url);	
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading + 1;
		var w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading - 1;
		if (w.error!=null ||  w.text == string.Empty ) {
			Debug.Log (w.error);			
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );			
		}else{
			print("setLang:" + language);
			PlayerPrefs.SetString("langData", w.text);
			PlayerPrefs.SetString("language_labels_app", language);
		}
	}

	public virtual  IEnumerator disable_imgLoginWarning () {
		// Each warning starts its own two-second timer. Overlapping warnings are hidden by
		// whichever timer ends first.
		yield return new WaitForSeconds(2);
		imgLoginWarning.gameObject.SetActive(false);
	}


	public virtual  IEnumerator validateEmail () { 
		
		// The user id comes from current_id_user, which aposLogin writes during the login that
		// opened the validation panel.
		string url = URL_main_address + "validate_email?id_user=" + getIdUser() + "&validate_code=" + WWW.EscapeURL(inputFieldValidateCode.text);
		print("url" + url);	
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading + 1;
		var w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading - 1;
		if (w.error != null || string.IsNullOrEmpty(w.text)) {
			Debug.Log (w.error);			
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );
		} else {
			// The status node is turned into a string. A missing status becomes empty and is
			// treated as a wrong code.
			onValidateCodeReply(string.Empty + JSON.Parse(w.text)["status"]);
		}
	}
	
	public virtual  void onClick_btn_validateCode () {
		print(inputFieldValidateCode.text + "_" + codeValidateEmail);
		StartCoroutine(validateEmail());
	}

	// The server checks the typed code; its reply status "Ok" means the e-mail is validated.
	public virtual  void onValidateCodeReply (string status) {
		// Any status other than "Ok" keeps the panel open so the user can retry.
		if ( status != "Ok" ) {
			txtWarning.text = LANG_SETTINGS.wrong_validationCode;
			imgLoginWarning.gameObject.SetActive(true);
			warningFalse.gameObject.SetActive(true);
			warningTrue.gameObject.SetActive(false);
			StartCoroutine(disable_imgLoginWarning());
			panelValidateAccount.SetActive(true);
		} else {	
			txtWarning.text = LANG_SETTINGS.warning_emailValidated;
			imgLoginWarning.gameObject.SetActive(true);
			warningTrue.gameObject.SetActive(true);
			warningFalse.gameObject.SetActive(false);
			StartCoroutine(disable_imgLoginWarning());
			panelValidateAccount.SetActive(false);
			StartCoroutine(loginFirstTime());
		}	
	}

	public virtual  IEnumerator loginFirstTime () { 

		// These locals hide the fields of the same names and read the credentials saved in
		// aposLogin's unvalidated branch.
		string user_email = PlayerPrefs.GetString("user_emailValidate") ;
		string user_password =PlayerPrefs.GetString("user_passwordValidate"); 
		
		// Unlike Login, this request sends no timestamp, version or location parameters.
		string URL = URL_main_address + "refresh_form_subjects?email=" + WWW.EscapeURL(user_email) ;;
		WWWForm form = new WWWForm();
		form.AddField("pass", user_password);
		
		print("login: url = " + URL_main_address + "refresh_form_subjects?email=" + user_email);
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading + 1;
		var w = new WWW(URL, form);
		yield return w;
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading - 1;
		if (w.error!=null || string.IsNullOrEmpty (w.text)) {
			print(w.error);			
			
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );
			
			yield break;
		}
		JSONNode data = JSON.Parse(w.text);
		
		string status = null;
		
		// Here the status is read from inside the teacher node, not from teacher_status.
		status = data["teacher"]["status"];
		
		// recebeDados is replaced only on "Ok", but the scene below loads whatever the status.
		if(status=="Ok")
			PlayerPrefs.SetString("recebeDados",w.text);
		
		int years_count = data["years"].Count;
		
		
		if (years_count == 0) {
			SceneManager.LoadScene("aderir_disciplina_ou_grupo");
			
		} else {
			SceneManager.LoadScene("choose_worksheet");
		}
	}

	public virtual  void onClick_btn_sendValidateCode () { 
		StartCoroutine(sendEmail());	
	}


	public virtual  IEnumerator sendEmail () { 

		// Resends the code and e-mail taken from the last login reply. Both are null if no login
		// has reached aposLogin.
		string url = URL_main_address + "sendemail?email=" + WWW.EscapeURL(emailValidateState) + "&validate_code=" + codeValidateEmail;
		print("url" + url);	
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading + 1;
		var w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading - 1;
		if (w.error != null || string.IsNullOrEmpty(w.text)) {
			Debug.Log (w.error);			
			
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );
			yield break;
		}
		txtWarning.text = LANG_SETTINGS.warning_sendToEmail;
		imgLoginWarning.gameObject.SetActive(true);
		warningTrue.gameObject.SetActive(true);
		warningFalse.gameObject.SetActive(false);
		StartCoroutine(disable_imgLoginWarning());
		
		// The panel stays open so the user can type the code that was just sent.
		panelValidateAccount.SetActive(true);
		
	}


	public virtual  void onClick_btn_sendPassword () {
		// Only an exactly empty field is rejected. Spaces are not trimmed before this check.
		if(if_email.text == string.Empty){
			txtWarning.text = LANG_SETTINGS.warning_emailEmptyfield;
			imgLoginWarning.gameObject.SetActive(true);
			warningFalse.gameObject.SetActive(true);
			warningTrue.gameObject.SetActive(false);
			StartCoroutine(disable_imgLoginWarning());
		}else{
			StartCoroutine(sendPassword());	
			// The panel closes as soon as the request starts, before any reply arrives.
			panelforgotPassword.gameObject.SetActive(false);
		}
	}
	public virtual  IEnumerator sendPassword () {
		string url = URL_main_address + "sendemail?email=" + WWW.EscapeURL(if_email.text) + "&what_todo=RECOVER_PASSWORD";
		print("url" + url);	
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading + 1;
		var w = new WWW(url);
		yield return w;
		loadingEffectScript.numImagesLoading= loadingEffectScript.numImagesLoading - 1;
		if (w.error!=null || string.IsNullOrEmpty (w.text) ) {
			Debug.Log(w.error);			
			
			confirmScript.setLabelConfirm(LANG_SETTINGS.getText("status",txt_ok));
			confirmScript.showMsg(LANG_SETTINGS.getText("txt_confirm_internet",txt_confirm_internet), 
				() => {
				
				} );
			yield break;
		}
		JSONNode       data = JSON.Parse(w.text);
		
		string status = null;
		
		status = data["status"];
		// "Ok" shows the recovery notice. Any other status, including a missing one, reports that
		// the account does not exist.
		if(status=="Ok"){
			txtWarning.text = LANG_SETTINGS.warning_recoverPassword;
			warningTrue.gameObject.SetActive(true);
			warningFalse.gameObject.SetActive(false);
		}else{
			txtWarning.text = LANG_SETTINGS.warning_accountNotExist;
			warningTrue.gameObject.SetActive(false);
			warningFalse.gameObject.SetActive(true);
		}

		imgLoginWarning.gameObject.SetActive(true);
		StartCoroutine(disable_imgLoginWarning());
		
	}
}
