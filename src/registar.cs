/*
 * Runs the account registration screen. Awake picks the server base address and which panel to
 * show, and Start fills the language and country pickers from server requests. Choosing a country
 * fetches that country's schools. The user either picks a listed school or types a new name, and
 * that choice decides both what OnClickRegister checks and what Register sends. A complete form
 * goes through an internet check before Register posts it. The server's status text then picks the
 * message shown, and on success the login scene loads after two seconds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.SceneManagement;


[System.Serializable]
public class registar : MonoBehaviour {

  /// <summary>
  /// Base for every request path; Awake replaces this initial value.
  /// </summary>
  private string URL_main_address = "http://203.0.113.10/milageapp/";
  // Register stuff
  public InputField username, email, confirmemail, nickname;
  public ScrollerController Dropdown_country;
  public Dropdown Dropdown_language;
  public InputField school_name;
  public ScrollerController DropdownSchool;
  public Button btnAddSchool, btnChooseSchool;
  public InputField password, confirmpassword;
  public RawImage imgWarning;
  public Text txtWarning;
  public Image warningTrue;
  public Image warningFalse;
  public Button btn_back, btn_register;
  public GameObject panel_editAccount, panel_register;
  public Privacy privacyController;

  /// <summary>
  /// Parsed server replies, kept so the get*Data helpers can read entries by index after the
  /// requests finish.
  /// </summary>
  private JSONNode countryData, countryOriginData, languageData, schoolData;
  private editAccount go_editAccount;

  // loading effect
  private int countLoading_LoadingEffectScript;

  // connection noInternet
  private internetConnection InternetConnectionScript;

  // Language
  private language LANG_SETTINGS;

  // Globals from general scene
  private appConstants MILAGE_GLOBALS;

  public void Awake () {
    // Edit Account
    go_editAccount = GetComponent<editAccount> ();

    MILAGE_GLOBALS = GetComponent<appConstants> ();

    if (MILAGE_GLOBALS != null)
      URL_main_address = MILAGE_GLOBALS.ServerAddress ();

    // Unless the previous scene was choose_worksheet, the edit-account script and panel are
    // switched off and the register panel is shown.
    if (PlayerPrefs.GetString ("prevScene") != "choose_worksheet") {
      go_editAccount.enabled = false;
      panel_editAccount.SetActive (false);
      panel_register.SetActive (true);
    }

    // Runs last, so the value stored under url_main_address is what later requests use, even when
    // appConstants supplied an address above.
    URL_main_address = PlayerPrefs.GetString ("url_main_address");
  }

  // Use this for initialization
  public void Start () {
    // Must be set before the coroutines below, which read labels through it; GetComponents with no
    // language component returns an empty array, and indexing it throws.
    LANG_SETTINGS = GetComponents <language> () [0];

    DropdownSchool.filterLabel = LANG_SETTINGS.getText ("Filter");
    Dropdown_country.filterLabel = LANG_SETTINGS.getText ("Filter");

    InternetConnectionScript = GetComponent<internetConnection> ();

    // hide some gameObjects

    gameObjects_setActive ();

    // load Stuff

    StartCoroutine (loadLanguages ());

    // load countries

    StartCoroutine (loadCountries ());

    if (privacyController != null) {
      // Starts the privacy text in the device language; onChangeDD_Languages replaces it once a
      // language is picked.
      privacyController.setLang (Application.systemLanguage.ToString ());
    }
  }

  // Update is called once per frame
  public void Update () {
    // On Android, Unity also reports the back button as Escape, so it quits the app too.
    if (Input.GetKeyDown (KeyCode.Escape))
      Application.Quit ();
  }

  // hiding some gameObjects to turn off because of the register subScene

  public void gameObjects_setActive () {
    warningTrue.gameObject.SetActive (false);
    warningFalse.gameObject.SetActive (false);
    imgWarning.gameObject.SetActive (false);
    DropdownSchool.gameObject.SetActive (false);
    btnAddSchool.gameObject.SetActive (false);
    btnChooseSchool.gameObject.SetActive (false);
    school_name.gameObject.SetActive (false);
  }

  // loading of all languages

  public IEnumerator loadLanguages () {
    Dropdown_language.ClearOptions ();

    // A placeholder prompt sits at index 0, so language i from the server lands at option i + 1
    // until onChangeDD_Languages removes it.
    Dropdown_language.options.Add (new Dropdown.OptionData (LANG_SETTINGS.getText ("txtlanguage")));

    string url = URL_main_address + "get_languages?";

    WWW w = new WWW (url);

    yield return w;
    // On a request error the dropdown keeps only the placeholder.
    if (w.error != null) {
      Debug.Log (w.error);
      yield break;
    }

    languageData = JSON.Parse (WWW.UnEscapeURL (w.text));

    int languages_count = languageData ["languages"].Count;
    for (int i = 0; i < languages_count; i++) {
      Dropdown_language.options.Add (new Dropdown.OptionData (getLanguageData ("language", i)));
    }

    Dropdown_language.RefreshShownValue ();
  }

  // loading countries

  public IEnumerator loadCountries () {
    string url = URL_main_address + "get_countries?";
    WWW w = new WWW (url);
    
    yield return w;
    if (w.error != null) {
      Debug.Log (w.error);
      yield break;
    }
    countryData = JSON.Parse (WWW.UnEscapeURL (w.text));

    Dropdown_country.defaultLabel = LANG_SETTINGS.getText ("countryschool");

    Dropdown_country.currentFilter = ScrollerController.DropdownFilter.StartsWith;
    Dropdown_country.onChange_callback = onChangeDD_Country;
    Dropdown_country.setData (countryData ["countries"], "country", false);
  }

  public string getCountryData (string key, int val) {
    // Returns an empty string when the data has not loaded yet or the entry lacks the key.
    return countryData != null && countryData ["countries"] [val] [key] != null ? (string)countryData ["countries"] [val] [key] : string.Empty;
  }
  public string getLanguageData (string key, int val) {
    return languageData != null && languageData ["languages"] [val] [key] != null ? (string)languageData ["languages"] [val] [key] : string.Empty;
  }
  public string getCountryOriginData (string key, int val) {
    return countryOriginData != null && countryOriginData ["countries"] [val] [key] != null ? (string)countryOriginData ["countries"] [val] [key] : string.Empty;
  }

  // change language

  public void onChangeDD_Languages (int val) {
    // The first real choice removes the placeholder and moves the value down by one, so it still
    // points at the chosen language. With the placeholder at 0 and languages A and B at 1 and 2,
    // picking B (value 2) leaves B at index 1 with value 1. Afterwards option indexes match
    // languageData, which Register relies on.
    if (Dropdown_language.options [0].text == LANG_SETTINGS.getText ("txtlanguage")) {
      Dropdown_language.options.RemoveAt (0);
      Dropdown_language.value = Dropdown_language.value - 1;
    }
    if (privacyController != null) {
      privacyController.setLang (Dropdown_language.options [Dropdown_language.value].text);
    }
  }

  // change country

  public void onChangeDD_Country (int val) {
    // val is the country index passed by the country dropdown; loadSchool reads that country's id.
    StartCoroutine (loadSchool (val));

    // If the typed-name mode is active, the toggle switches back to the school list.
    if (!DropdownSchool.gameObject.activeInHierarchy) {
      onClick_AddSelectSchool ();
    }

    // bool.Parse accepts only true or false, ignoring case; any other text, including an empty
    // string, throws FormatException.
    if (bool.Parse (Dropdown_country.selectedValue ("add_schools"))) {
      btnAddSchool.gameObject.SetActive (true);
    }
    else {
      btnAddSchool.gameObject.SetActive (false);
      btnChooseSchool.gameObject.SetActive (false);
    }
  }

  // choose/select school

  public void onClick_AddSelectSchool () {
    // Toggles between two modes: picking a listed school, or typing a new name in school_name.
    // Whichever field is active decides which school parameter Register sends.
    if (DropdownSchool.gameObject.activeInHierarchy) {
      DropdownSchool.gameObject.SetActive (false);
      btnAddSchool.gameObject.SetActive (false);
      btnChooseSchool.gameObject.SetActive (true);

      school_name.gameObject.SetActive (true);
    }
    else {
      DropdownSchool.gameObject.SetActive (true);
      btnAddSchool.gameObject.SetActive (true);
      btnChooseSchool.gameObject.SetActive (false);

      school_name.gameObject.SetActive (false);
    }
  }

  // loading schools

  public IEnumerator loadSchool (int val) {
    // An empty string is appended as the country code when countryData has not loaded.
    string url = URL_main_address + "get_schools?" + "code_country=" + getCountryData ("id", val);
    print ("url:" + url);
    WWW w = new WWW (url);
    
    yield return w;
    if (w.error != null) {
      Debug.Log (w.error);
      yield break;
    }
    schoolData = JSON.Parse (WWW.UnEscapeURL (w.text));

    // Schools

    DropdownSchool.defaultLabel = LANG_SETTINGS.getText ("btnChooseSchool");
    DropdownSchool.setData (schoolData ["schools"], "school_name", false);
  }

  // get school data

  public string getSchoolData (string key, int val) {
    return schoolData != null && schoolData ["schools"] [val] [key] != null ? (string)schoolData ["schools"] [val] [key] : string.Empty;
  }

  // disable img warning

  public IEnumerator disable_imgWarning () {
    // Keeps the warning visible for two seconds, then hides it and re-enables the register button.
    yield return new WaitForSeconds (2);
    imgWarning.gameObject.SetActive (false);
    btn_register.interactable = true;
  }

  public IEnumerator concluir () {
    // The delay leaves the success message on screen before the login scene loads.
    yield return new WaitForSeconds (2);
    SceneManager.LoadScene ("login");
  }

  public void goBackToLogin () {
    SceneManager.LoadScene ("login");
  }

  public void OnClickRegister () {
    // The form needs every text field filled, a country chosen, a language other than the
    // placeholder, and a school. When school_name is hidden, the school must be picked from the
    // list; otherwise the typed name must be non-empty.
    if (username.text != string.Empty && nickname.text != string.Empty && email.text != string.Empty && confirmemail.text != string.Empty && password.text != string.Empty && confirmpassword.text != string.Empty && !string.IsNullOrEmpty (Dropdown_country.selectedValue ("country")) && Dropdown_language.captionText.text != LANG_SETTINGS.getText ("txtlanguage") && (!school_name.gameObject.activeInHierarchy ? !string.IsNullOrEmpty (DropdownSchool.selectedValue ("id_school")) : school_name.text != string.Empty)) {
      if (password.text == confirmpassword.text && email.text == confirmemail.text) {
        StartCoroutine (InternetConnectionScript.ifExistConnection (wrapRegister));
      }
      else {
        // When both pairs differ, only the password mismatch is reported.
        if (password.text != confirmpassword.text) {
          txtWarning.text = LANG_SETTINGS.passwordsNotMatch;
          imgWarning.gameObject.SetActive (true);
          warningTrue.gameObject.SetActive (false);
          warningFalse.gameObject.SetActive (true);
          StartCoroutine (disable_imgWarning ());
        }
        else if (email.text != confirmemail.text) {
          txtWarning.text = LANG_SETTINGS.emailDifferent;
          imgWarning.gameObject.SetActive (true);
          warningTrue.gameObject.SetActive (false);
          warningFalse.gameObject.SetActive (true);
          StartCoroutine (disable_imgWarning ());
        }
      }
    }
    else {
      txtWarning.text = LANG_SETTINGS.register_fillFields;
      imgWarning.gameObject.SetActive (true);
      warningFalse.gameObject.SetActive (true);

      StartCoroutine (disable_imgWarning ());
    }
  }

  /// <summary>
  /// Passed as the callback to the connection check, so Register runs as a coroutine on this
  /// component only after that check.
  /// </summary>
  public void wrapRegister () {
    StartCoroutine (Register ());
  }

  // regist stuff

  public IEnumerator Register () {
    // Blocks repeat presses while the request is pending; each completion path below turns it back
    // on.
    btn_register.interactable = false;
    // to debbug

    print ("email" + email.text);
    print ("username" + username.text);
    print ("school_name" + school_name.text);
    print ("id_country" + Dropdown_country.selectedValue ("id"));
    print ("nickname" + nickname.text);
    print (" 18 = entrou");

    // The school goes either as a numeric id_school or as an escaped school_name, never both.
    // int.Parse throws if the selected id is not an integer. The language value is read at the
    // dropdown index, which matches languageData only after the placeholder has been removed.
    string url = URL_main_address + "register_user?" +
      "email=" + WWW.EscapeURL (email.text) + "&name=" + WWW.EscapeURL (username.text) + (!school_name.gameObject.activeInHierarchy ? "&id_school=" + int.Parse (DropdownSchool.selectedValue ("id_school")) : "&school_name=" + WWW.EscapeURL (school_name.text)) + "&cod_country=" + Dropdown_country.selectedValue ("id") + "&is_student=True&administrator=10&what_todo=REGISTER" + "&nickname=" + WWW.EscapeURL (nickname.text) + "&language=" + getLanguageData ("language", Dropdown_language.value) + "&policy=true";

    WWWForm form = new WWWForm ();
    // The password goes in the POST form body, not the query string.
    form.AddField ("password", password.text);

    // Counts register requests still in flight; it goes up before the request and down once a
    // reply or error arrives.
    countLoading_LoadingEffectScript++;

    WWW w = new WWW (url, form);
    yield return w;

    countLoading_LoadingEffectScript--;

    // An error starting with 502 is not handled here; the reply text is still parsed and its
    // status checked below.
    if (w.error != null && !w.error.StartsWith ("502")) {
      print ("w errorCode:" + w.error);
      imgWarning.gameObject.SetActive (true);
      txtWarning.text = LANG_SETTINGS.internalError;
      warningFalse.gameObject.SetActive (true);
      warningTrue.gameObject.SetActive (false);
      StartCoroutine (disable_imgWarning ());
      btn_register.interactable = true;
    }
    else {
      print ("registo do aluno: dados recebidos do servidor = " + w.text);
      JSONNode data = JSON.Parse (WWW.UnEscapeURL (w.text));

      // Each recognised status text shows its own message. Any other status shows nothing and just
      // re-enables the button.
      string status = (string)data ["status"];

      if (status == "Email already in use") {
        txtWarning.text = LANG_SETTINGS.emailExists;
        imgWarning.gameObject.SetActive (true);
        warningFalse.gameObject.SetActive (true);
        warningTrue.gameObject.SetActive (false);
        StartCoroutine (disable_imgWarning ());
      }
      else if (status == "wrong parameters") {
        txtWarning.text = LANG_SETTINGS.emailInvalid;
        imgWarning.gameObject.SetActive (true);
        warningFalse.gameObject.SetActive (true);
        warningTrue.gameObject.SetActive (false);
        StartCoroutine (disable_imgWarning ());
      }
      else if (status == "Ok") // user registed success
      {
        txtWarning.text = LANG_SETTINGS.registSucess;
        imgWarning.gameObject.SetActive (true);
        warningFalse.gameObject.SetActive (false);
        warningTrue.gameObject.SetActive (true);
        StartCoroutine (concluir ());
      }
      btn_register.interactable = true;
    }
  }
}
