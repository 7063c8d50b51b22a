/*
 * Lets a signed-in teacher edit their profile: name, nickname, application language, country and
 * school. Start reads the cached teacher record through TeacherData. It then waits for the
 * server's language and country lists before filling the fields, because the language choice is
 * matched by option index. Choosing a country fetches that country's schools; the school comes
 * either from the school scroller or from a typed name, and onClick_AddSelectSchool switches
 * between the two. Submitting sends an EDIT request, refreshes the teacher data into PlayerPrefs,
 * may download new interface labels, and returns to the worksheet scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using Boo.Lang;
using Boo.Lang.Runtime;
using UnityEngine.SceneManagement;
using UnityScript.Lang;
using SimpleJSON;

[Serializable]
public class editAccount : MonoBehaviour
{
    /// <summary>
    /// Base for every request URL. Awake overwrites the constructor value with the address stored
    /// under "url_main_address", so every later request uses that stored value.
    /// </summary>
    private string URL_main_address;
    public InputField username;
    public InputField email;
    public InputField nickname;
    public Dropdown Dropdown_language;
    public ScrollerController Dropdown_country;
    public InputField school_name;
    public ScrollerController DropdownSchool;
    public Button btnAddSchoolEdit;
    public Button btnChooseSchool;
    public RawImage imgWarning;
    public Text txtWarning;
    public Image warningTrue;
    public Image warningFalse;
    public Button btn_back;
    public Button btn_register;
    public GameObject Panel_principal;
    public GameObject Panel_principal_Account;
    private JSONNode userData;
    private JSONNode countryData;
    private JSONNode schoolData;
    private JSONNode countryOriginData;
    private JSONNode languageData;
    private registar go_Register;
    /// <summary>
    /// Gates the per-frame change check in Update. loadUser sets it once the fields are filled, a
    /// submit clears it while the request runs, and a failed request sets it again.
    /// </summary>
    private bool flagUpdate;
    private internetConnection InternetConnectionScript;
    private language LANG_SETTINGS;
    private TeacherData teacherScript;
    private LoadingEffect loadingEffectScript;
    public editAccount()
    {
        URL_main_address = "http://203.0.113.10/milageapp/";
    }
    /// <summary>
    /// When the previous scene was choose_worksheet, the registration component is switched off and
    /// the account panel is shown instead of the main panel.
    /// </summary>
    public virtual void Awake()
    {
        loadingEffectScript = GameObject.FindWithTag("LoadingEffect").GetComponent<LoadingEffect>();
        go_Register = GetComponent<registar>();
        if (PlayerPrefs.GetString("prevScene") == "choose_worksheet")
        {
            go_Register.enabled = false;
            Panel_principal.SetActive(false);
            Panel_principal_Account.SetActive(true);
        }

        URL_main_address = PlayerPrefs.GetString("url_main_address");
    }
    public virtual IEnumerator Start()
    {
        // Takes the second language component on this object, so at least two must be attached or
        // the index throws.
        LANG_SETTINGS = GetComponents<language>()[1];
        teacherScript = gameObject.AddComponent<TeacherData>();
        DropdownSchool.filterLabel = LANG_SETTINGS.getText("Filter");
        Dropdown_country.filterLabel = LANG_SETTINGS.getText("Filter");
        InternetConnectionScript = GetComponent<internetConnection>();
        warningTrue.gameObject.SetActive(false);
        warningFalse.gameObject.SetActive(false);
        imgWarning.gameObject.SetActive(false);
        school_name.gameObject.SetActive(false);
        // Submit stays disabled until loadUser sets flagUpdate and Update finds a changed field.
        btn_register.interactable = false;
        btnChooseSchool.gameObject.SetActive(false);
        userData = teacherScript.getData();
        // The order matters: both lists must be loaded before loadUser. It matches the stored
        // language against dropdown indices, and loadCountries must already have marked the user's
        // country.
        yield return StartCoroutine(loadLanguages());
        yield return StartCoroutine(loadCountries());
        loadUser();
    }
    public virtual void loadUser()
    {
        print("userData:" + userData.ToString());
        username.text = getUserData("teacher_name");
        email.text = getUserData("email");
        nickname.text = getUserData("nickname");
        // Selects the first option whose language equals the stored application_language; if none
        // matches, the dropdown keeps its current value.
        for (int i = 0; i < Dropdown_language.options.Count; i++)
        {
            if (getLanguageData("language", i) == getUserData("application_language"))
            {
                Dropdown_language.value = i;
                break;
            }
        }
        Dropdown_language.RefreshShownValue();
        flagUpdate = true;
    }
    /// <summary>
    /// Returns an empty string when there is no record or the lookup yields null, so comparisons
    /// with field text treat missing values as empty.
    /// </summary>
    public virtual string getUserData(string key)
    {
        if (userData == null) return string.Empty;
        JSONNode node = userData[key];
        return node != null ? (string)node : string.Empty;
    }
    /// <summary>
    /// Indexes the languages array by position. Those positions match the dropdown indices because
    /// loadLanguages adds options in array order.
    /// </summary>
    public virtual string getLanguageData(string key, int val)
    {
        if (languageData == null) return string.Empty;
        JSONNode node = languageData["languages"][val][key];
        return node != null ? (string)node : string.Empty;
    }
    /// <summary>
    /// Clears the options first so a reload does not duplicate them. On a network error the
    /// dropdown stays empty and languageData stays null.
    /// </summary>
    public virtual IEnumerator loadLanguages()
    {
        Dropdown_language.options.Clear();
        string url = URL_main_address + "get_languages?";
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            yield break;
        }

        languageData = JSON.Parse(WWW.UnEscapeURL(www.text));
        for (int count = languageData["languages"].Count, i = 0; i < count; i++)
        {
            Dropdown_language.options.Add(new Dropdown.OptionData(getLanguageData("language", i)));
        }

        Dropdown_language.RefreshShownValue();
    }
    /// <summary>
    /// Marks the user's stored country with isOn = "true" before the list is handed to the country
    /// scroller.
    /// </summary>
    public virtual IEnumerator loadCountries()
    {
        string url = URL_main_address + "get_countries";
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            yield break;
        }

        countryData = JSON.Parse(WWW.UnEscapeURL(www.text));
        print("countryData:" + countryData.ToString());
        // Walks the countries array with the Boo runtime enumerator, coercing each item to
        // JSONNode when needed and writing it back through Update.
        IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(countryData["countries"]);
        while (enumerator.MoveNext())
        {
            object current = enumerator.Current;
            if (!(current is JSONNode))
            {
                current = RuntimeServices.Coerce(current, typeof(JSONNode));
            }

            JSONNode country = (JSONNode)current;
            string countryId = (string)country["id"];
            UnityRuntimeServices.Update(enumerator, country);
            if (countryId == getUserData("code_country"))
            {
                country["isOn"] = "true";
                UnityRuntimeServices.Update(enumerator, country);
            }
        }

        Dropdown_country.currentFilter = ScrollerController.DropdownFilter.StartsWith;
        // The callback is wired before setData, so choosing a country runs onChangeDD_Country.
        Dropdown_country.onChange_callback = onChangeDD_Country;
        Dropdown_country.setData(countryData["countries"], "country", false);
    }
    public virtual string getCountryData(string key, int val)
    {
        if (countryData == null) return string.Empty;
        JSONNode node = countryData["countries"][val][key];
        return node != null ? (string)node : string.Empty;
    }
    /// <summary>
    /// Removes a placeholder option at index 0 whose text equals the translated "txtlanguage". It
    /// then steps the value back one so the same language stays selected: a choice at index 3 moves
    /// to 2 after the shift.
    /// </summary>
    public virtual void onChangeDD_Languages(int val)
    {
        if (Dropdown_language.options[0].text == LANG_SETTINGS.getText("txtlanguage"))
        {
            Dropdown_language.options.RemoveAt(0);
            Dropdown_language.value--;
        }
    }
    /// <summary>
    /// val is used as a position in countryData by getCountryData, so it must follow the order
    /// passed to setData. "add_schools" is read with bool.Parse, so any value other than true or
    /// false throws.
    /// </summary>
    public virtual void onChangeDD_Country(int val)
    {
        StartCoroutine(loadSchool(val));
        // A hidden scroller means typed-name mode is on; toggling switches back to picking from
        // the freshly loaded school list.
        if (!DropdownSchool.gameObject.activeInHierarchy)
        {
            onClick_AddSelectSchool();
        }

        if (bool.Parse(Dropdown_country.selectedValue("add_schools")))
        {
            btnAddSchoolEdit.gameObject.SetActive(true);
        }
        else
        {
            btnAddSchoolEdit.gameObject.SetActive(false);
            btnChooseSchool.gameObject.SetActive(false);
        }
    }
    /// <summary>
    /// Switches between two modes: the school scroller with the add button, or the typed school
    /// field with the choose button. EditAccount and isModifiedAnyField both use the scroller's
    /// activeInHierarchy to decide which school source counts.
    /// </summary>
    public virtual void onClick_AddSelectSchool()
    {
        if (DropdownSchool.gameObject.activeInHierarchy)
        {
            DropdownSchool.gameObject.SetActive(false);
            btnAddSchoolEdit.gameObject.SetActive(false);
            btnChooseSchool.gameObject.SetActive(true);
            school_name.gameObject.SetActive(true);
        }
        else
        {
            DropdownSchool.gameObject.SetActive(true);
            btnAddSchoolEdit.gameObject.SetActive(true);
            btnChooseSchool.gameObject.SetActive(false);
            school_name.gameObject.SetActive(false);
        }
    }
    public virtual IEnumerator loadSchool(int val)
    {
        string url = URL_main_address + "get_schools?code_country=" + getCountryData("id", val);
        print("url:" + url);
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            yield break;
        }

        schoolData = JSON.Parse(WWW.UnEscapeURL(www.text));
        // Only when the selected country is the user's stored country is the stored school marked
        // with isOn = "true".
        if ((string)Dropdown_country.selectedItem["id"] == getUserData("code_country"))
        {
            IEnumerator enumerator = UnityRuntimeServices.GetEnumerator(schoolData["schools"]);
            while (enumerator.MoveNext())
            {
                object current = enumerator.Current;
                if (!(current is JSONNode))
                {
                    current = RuntimeServices.Coerce(current, typeof(JSONNode));
                }

                JSONNode school = (JSONNode)current;
                string schoolId = (string)school["id_school"];
                UnityRuntimeServices.Update(enumerator, school);
                if (schoolId == getUserData("id_school"))
                {
                    school["isOn"] = "true";
                    UnityRuntimeServices.Update(enumerator, school);
                    print("loadData:" + school.ToString());
                    UnityRuntimeServices.Update(enumerator, school);
                }
            }
        }

        // The label and data are set after the download completes, so on a network error the
        // scroller keeps its previous schools.
        DropdownSchool.defaultLabel = LANG_SETTINGS.getText("btnChooseSchool");
        DropdownSchool.setData(schoolData["schools"], "school_name", false);
    }
    public virtual string getSchoolData(string key, int val)
    {
        if (schoolData == null) return string.Empty;
        JSONNode node = schoolData["schools"][val][key];
        return node != null ? (string)node : string.Empty;
    }
    /// <summary>
    /// Requires non-empty name, email and nickname, plus a school: typed text in typed mode,
    /// otherwise a non-empty id_school from the scroller. On success it clears flagUpdate and
    /// disables submit so Update cannot re-enable it during the request; otherwise a warning shows
    /// for two seconds.
    /// </summary>
    public virtual void OnClickSubmitEdit()
    {
        print("selection:" + (string)DropdownSchool.selectedItem["id_school"] + " userData:" + getUserData("id_school"));
        if (username.text != string.Empty && email.text != string.Empty && nickname.text != string.Empty)
        {
            bool schoolChosen = school_name.gameObject.activeInHierarchy
                ? school_name.text != string.Empty
                : !string.IsNullOrEmpty((string)DropdownSchool.selectedItem["id_school"]);
            if (schoolChosen)
            {
                btn_back.gameObject.SetActive(false);
                StartCoroutine(EditAccount());
                warningTrue.gameObject.SetActive(true);
                warningFalse.gameObject.SetActive(false);
                imgWarning.gameObject.SetActive(true);
                txtWarning.text = LANG_SETTINGS.getText("txtwarningedit");
                flagUpdate = false;
                btn_register.interactable = false;
                return;
            }
        }

        warningTrue.gameObject.SetActive(false);
        warningFalse.gameObject.SetActive(true);
        imgWarning.gameObject.SetActive(true);
        txtWarning.text = LANG_SETTINGS.getText("btn_register");
        StartCoroutine(disable_imgWarning());
    }
    /// <summary>
    /// On success it stores the raw reply under "langData" and the code under
    /// "language_labels_app". On error the stored labels are left as they were and a maintenance
    /// message is shown.
    /// </summary>
    public virtual IEnumerator setApplicationLanguage(string language)
    {
        string url = URL_main_address + "translate_language?language=" + language;
        print("url" + url);
        WWW www = new WWW(url);
        yield return www;
        if (www.error != null)
        {
            Debug.Log(www.error);
            txtWarning.text = "Server temporarily Down for Maintenance.";
            imgWarning.gameObject.SetActive(true);
            warningFalse.gameObject.SetActive(true);
            warningTrue.gameObject.SetActive(false);
            yield break;
        }

        print("lang_data: setApplication " + language + "  " + www.text);
        PlayerPrefs.SetString("langData", www.text);
        PlayerPrefs.SetString("language_labels_app", language);
    }
    /// <summary>
    /// Runs two requests in sequence: the EDIT registration, then a refresh of the teacher record.
    /// The second starts only when the first returned non-empty text without error.
    /// </summary>
    public virtual IEnumerator EditAccount()
    {
        StartCoroutine(InternetConnectionScript.showHide_blockerConnectionError());
        // In scroller mode id_school goes through int.Parse, which throws on a non-numeric id; in
        // typed mode the escaped school name is sent instead. The language is taken from the
        // dropdown index.
        string url = URL_main_address + "register_user?email=" + WWW.EscapeURL(getUserData("email")) + "&name=" + WWW.EscapeURL(username.text) + (!school_name.gameObject.activeInHierarchy ? "&id_school=" + int.Parse((string)DropdownSchool.selectedItem["id_school"]) : "&school_name=" + WWW.EscapeURL(school_name.text)) + "&cod_country=" + (string)Dropdown_country.selectedItem["id"] + "&nickname=" + WWW.EscapeURL(nickname.text) + "&what_todo=EDIT" + "&id_user=" + getUserData("id_teacher") + "&language=" + getLanguageData("language", Dropdown_language.value);
        print("URL:" + url);
        WWW wwwRegister = new WWW(url);
        yield return wwwRegister;
        // An empty reply counts as failure. The back button and flagUpdate are restored so the
        // user can change fields and retry.
        if (wwwRegister.error != null || string.IsNullOrEmpty(wwwRegister.text))
        {
            print(wwwRegister.error);
            warningTrue.gameObject.SetActive(false);
            warningFalse.gameObject.SetActive(true);
            txtWarning.text = LANG_SETTINGS.getText("internal_server_error");
            btn_back.gameObject.SetActive(true);
            flagUpdate = true;
        }
        else
        {
            print("editUser_Reply:" + wwwRegister.text);
            string refreshUrl = URL_main_address + "refresh_form_subjects?email=" + WWW.EscapeURL(getUserData("email"));
            WWWForm form = new WWWForm();
            form.AddField("pass", PlayerPrefs.GetString("user_password"));
            // The loading counter rises for the duration of the refresh request and drops after it
            // returns, whether or not it failed.
            loadingEffectScript.numImagesLoading++;
            WWW wwwRefresh = new WWW(refreshUrl, form);
            yield return wwwRefresh;
            loadingEffectScript.numImagesLoading--;
            print("RefreshRecebeDados:" + (URL_main_address + "refresh_form_subjects"));
            if (wwwRefresh.error != null)
            {
                print(wwwRefresh.error);
                warningTrue.gameObject.SetActive(false);
                warningFalse.gameObject.SetActive(true);
                txtWarning.text = LANG_SETTINGS.getText("internal_server_error");
                btn_back.gameObject.SetActive(true);
                flagUpdate = true;
            }
            else
            {
                JSONNode data = JSON.Parse(WWW.UnEscapeURL(wwwRefresh.text));
                string status = (string)data["teacher"]["status"];
                string currentIdSchool = PlayerPrefs.GetString("current_id_school");
                // This comparison must run before current_id_school is overwritten below; a
                // changed school sets the first-time logo upload flag.
                if (data["teacher"]["id_school"] != currentIdSchool)
                {
                    PlayerPrefs.SetString("first_time_upload_logo_school", "true");
                }

                // "app_language" receives the teacher's country code, not the language.
                PlayerPrefs.SetString("app_language", (string)data["teacher"]["code_country"]);
                PlayerPrefs.SetString("country_name", (string)data["teacher"]["country_name"]);
                string labelsLanguage = PlayerPrefs.GetString("language_labels_app");
                // New labels are fetched only when the application language differs from the
                // labels already stored. The yield makes them save before the scene change.
                if (labelsLanguage == (string)data["teacher"]["application_language"])
                {
                    print("Mesma lingua, não faz nada");
                }
                else
                {
                    yield return StartCoroutine(setApplicationLanguage((string)data["teacher"]["application_language"]));
                }

                PlayerPrefs.SetString("current_username", (string)data["teacher"]["nickname"]);
                PlayerPrefs.SetString("current_id_school", (string)data["teacher"]["id_school"]);
                PlayerPrefs.SetString("TeacherData", data["teacher"].ToString());
                // Called only after the refreshed teacher record has been written to the
                // "TeacherData" preference.
                teacherScript.cleanData();
                // The full refresh reply is kept under "recebeDados" only when the teacher status
                // is "Ok".
                if (status == "Ok")
                {
                    PlayerPrefs.SetString("recebeDados", wwwRefresh.text);
                }

                print("RefreshRecebeDados_Reply:" + wwwRefresh.text);
                // voltar waits two seconds, leaving the success message visible, then loads
                // choose_worksheet.
                StartCoroutine(voltar());
            }
        }
    }
    public virtual IEnumerator disable_imgWarning()
    {
        yield return new WaitForSeconds(2f);
        imgWarning.gameObject.SetActive(false);
    }
    public virtual IEnumerator voltar()
    {
        yield return new WaitForSeconds(2f);
        onClick_voltar();
    }
    public virtual void onClick_voltar()
    {
        SceneManager.LoadScene("choose_worksheet");
    }
    public virtual void Update()
    {
        // Polls every frame instead of reacting to field events, so submit follows any change once
        // flagUpdate is set.
        if (flagUpdate)
        {
            btn_register.interactable = isModifiedAnyField();
        }
    }
    /// <summary>
    /// Returns false whenever the school scroller has no selection, even if other fields changed.
    /// Otherwise it checks name, nickname, language, country and school in order and stops at the
    /// first difference. With a stored nickname "abc" and field text "abcd", it returns true before
    /// checking language.
    /// </summary>
    public virtual bool isModifiedAnyField()
    {
        bool modified = DropdownSchool.selectedItem != null;
        if (modified)
        {
            modified = username.text != getUserData("teacher_name");

            if (!modified)
            {
                modified = nickname.text != getUserData("nickname");
            }

            if (!modified)
            {
                modified = getLanguageData("language", Dropdown_language.value) != getUserData("application_language");
            }

            if (!modified)
            {
                modified = Dropdown_country.selectedValue("id") != getUserData("code_country");
            }

            if (!modified)
            {
                // In typed-name mode any non-empty school text counts as a change, even one equal
                // to the current school.
                modified = (school_name.gameObject.activeInHierarchy ? (school_name.text != string.Empty) : (DropdownSchool.selectedValue("id_school") != getUserData("id_school")));
            }
        }

        return modified;
    }
    public virtual void Main()
    {
    }
}
