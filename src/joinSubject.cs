/*
 * Lets a user pick a group from a dropdown filled by the server's get_groupcodes endpoint and join
 * it through add_groupcode. onClick_JoinSubject opens the panel and starts get_Subject.
 * get_Subject rebuilds the dropdown as a placeholder followed by one option per group, and fills
 * id_groupCode_array in the same order. onchangeDD_Subject removes the placeholder on the first
 * real choice, so that the dropdown value indexes the array directly. AddSubject sends the chosen
 * code, reports the outcome, refreshes the cached account data and closes the panel.
 * LoadScene_worksheet then moves to the choose_worksheet scene.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class joinSubject : MonoBehaviour {

	private JSONNode data;
	
	private string URL_main_address;

	public Button btn_join_subject;
    public Dropdown Dropdown_subject;
	public Button btn_submit;

	public GameObject blocker;

	private string txtDropDown_groupCode;
	/// <summary>
	/// Holds group codes parallel to the dropdown's group options. Entry i belongs to the option at
	/// index i once the placeholder is removed.
	/// </summary>
	private UnityScript.Lang.Array id_groupCode_array;

    private string invalidGroupCode;
    private string subjectAdded;
	private string chooseSubject;

    private object id_user;

    public RawImage imgWarning;
    public Image warningFalse;
    public Image warningTrue;
    
    public Text txtWarning;

	public Button btn_nextScene;

    public GameObject Panel_joinSubject;

    private language LANG_SETTINGS;
    private LoadingEffect loadingEffectScript;  

    public joinSubject()
    {
        // Replaced in Awake by the stored url_main_address preference.
        URL_main_address = "http://203.0.113.10/milageapp/";

        id_groupCode_array = new UnityScript.Lang.Array();
    }

    public void Awake()
    {
        URL_main_address = PlayerPrefs.GetString("url_main_address");

        loadingEffectScript = GameObject.FindWithTag("LoadingEffect").GetComponent<LoadingEffect>();  
    }

	public void Start () 
	{ 
        language_settings();

		blocker.GetComponent<Button> ().onClick.AddListener (closePanel);
	}

	public void onClick_JoinSubject()
    {
    	btn_submit.interactable = true;
        openPanel();

    	// Each opening refetches the list, so the dropdown and the code array are rebuilt from
    	// scratch.
    	StartCoroutine(get_Subject());
    }

    public IEnumerator get_Subject() {
    	string id_country = PlayerPrefs.GetString("app_language");

		// The array and the options are cleared together, so stale codes from an earlier opening
		// cannot shift the indices.
		id_groupCode_array.Clear();
    	Dropdown_subject.value = 0;
    	Dropdown_subject.options.Clear();
    	// Index 0 is the placeholder, so the group at array index i appears at option index i+1
    	// until the placeholder is removed.
    	Dropdown_subject.options.Add(new Dropdown.OptionData(LANG_SETTINGS.getText("chooseSubject")));

    	// Uses the app_language preference as the country code and a fixed subject id.
    	string url = URL_main_address + "get_groupcodes?code_country="+ id_country + "&id_subject=MATH";

		print("url" + url);
		
		loadingEffectScript.numImagesLoading +=1;			
		WWW w = new WWW(url);
        yield return w;
		loadingEffectScript.numImagesLoading -=1;
		
		if(w.error != null) {
			Debug.Log(w.error);
			// On a network error the dropdown keeps only the placeholder.
			yield break;
		}
		
		data = SimpleJSON.JSON.Parse(w.text);

		int group_codesCount = data["group_codes"].Count;

		string my_alinea = null;

		
		for(var i=0; i < group_codesCount; i++)
		{
			my_alinea = data["group_codes"][i]["group_description"];
			
			Dropdown_subject.options.Add (new Dropdown.OptionData(my_alinea));
			
			// The same reused variable holds the code after the description, so option and code
			// stay paired by loop order.
			my_alinea = data["group_codes"][i]["group_code"];
			
			id_groupCode_array.push(my_alinea);
		}

		Dropdown_subject.RefreshShownValue ();

	}

	public void language_settings()
	{
		LANG_SETTINGS = GetComponent<language>();

		// Both fields hold the same placeholder text. AddSubject compares the caption against the
		// first to detect that nothing was chosen, and shows the second as its warning.
		txtDropDown_groupCode = LANG_SETTINGS.getText("chooseSubject");

		subjectAdded = LANG_SETTINGS.getText("subjectAdded");
		chooseSubject = LANG_SETTINGS.getText("chooseSubject");
	}

	public void onchangeDD_Subject(int val)
    {
    	// The placeholder is removed only while it is still first, so later changes skip this. For
    	// example, picking option 3 removes index 0 and sets the value to 2, which selects
    	// id_groupCode_array[2], the same group.
    	if(Dropdown_subject.options[0].text == LANG_SETTINGS.getText("chooseSubject"))
    	{
    		Dropdown_subject.options.RemoveAt(0);
    		Dropdown_subject.value = Dropdown_subject.value - 1;
    	}
    	btn_submit.interactable = true;
    }

    public void onClick_AddSubject()
    {
        btn_submit.interactable = false;

        StartCoroutine(AddSubject());
    }

    public IEnumerator AddSubject() {

		// A caption still equal to the placeholder means no group was chosen, so no request is
		// sent.
		if(Dropdown_subject.captionText.text != txtDropDown_groupCode)
		{
            id_user = PlayerPrefs.GetString("current_id_user");

            // The dropdown value is used directly as the array index, which relies on the
            // placeholder having been removed.
            string url = URL_main_address+"add_groupcode?group_code=" + id_groupCode_array[Dropdown_subject.value]+ "&id_user="+id_user;

            print("URL: " + url);

			// The increment and decrement must stay paired around the yield, or the loading effect
			// stays visible.
			loadingEffectScript.numImagesLoading +=1;			
			WWW w = new WWW(url);
			yield return w;
			loadingEffectScript.numImagesLoading -=1;

			if( w.error != null || string.IsNullOrEmpty(w.text))
			{
				print(w.error);
				txtWarning.gameObject.SetActive(true);
				imgWarning.gameObject.SetActive(true);
				// An empty body selects the internet-connection message; any other failure selects
				// the server-down message.
				txtWarning.text = LANG_SETTINGS.getText(w.text == string.Empty ? "txt_confirm_internet" : "txt_server_down");
				warningTrue.gameObject.SetActive(false);
				warningFalse.gameObject.SetActive(true);
				StartCoroutine(disable_imgWarning());
				btn_submit.interactable = true;
				yield break;
			}

            print("w"+w.text);
			
			data = SimpleJSON.JSON.Parse(w.text);

            string status = data["group_codes"];

            // The server's reply is not inspected here; any non-empty response without an error is
            // reported as a successful join.
            txtWarning.gameObject.SetActive(true);
            imgWarning.gameObject.SetActive(true);
            txtWarning.text = subjectAdded;

            warningTrue.gameObject.SetActive(true);
            warningFalse.gameObject.SetActive(false);

            StartCoroutine(disable_imgWarning());

            // Waits for the cache refresh, then holds for the two seconds that disable_imgWarning
            // uses before it closes the panel.
            yield return StartCoroutine(refreshWorksheet());

            yield return new WaitForSeconds(2);

			closePanel();

            btn_nextScene.interactable = true;
		}
		else
		{
			txtWarning.gameObject.SetActive (true);
			txtWarning.text = chooseSubject;

			imgWarning.gameObject.SetActive(true);

			warningTrue.gameObject.SetActive(false);
            warningFalse.gameObject.SetActive(true);

            StartCoroutine(disable_imgWarning());
		}

	}

    /// <summary>
    /// Hides the warning after two seconds. Overlapping calls each run their own timer.
    /// </summary>
    public IEnumerator disable_imgWarning()
    {
        yield return new WaitForSeconds(2);

        txtWarning.gameObject.SetActive(false);

        imgWarning.gameObject.SetActive(false);
    }

    /// <summary>
    /// Sends the stored email in the query and the password as the form field "pass". It replaces
    /// the cached recebeDados only when the reply's teacher.status is "Ok", and leaves it unchanged
    /// on a network error.
    /// </summary>
    public IEnumerator refreshWorksheet() {
    	
		string user_email = PlayerPrefs.GetString("user_email");
		string user_password = PlayerPrefs.GetString("user_password");

		print("user_email"+user_email);
		
		string URL = URL_main_address+"refresh_form_subjects?email=" + WWW.EscapeURL(user_email);
		WWWForm form = new WWWForm();
		form.AddField("pass", user_password);

		print ("login: url = " + URL_main_address+"refresh_form_subjects?email=" + WWW.EscapeURL(user_email));

		loadingEffectScript.numImagesLoading +=1;			
		WWW w = new WWW(URL, form);
		yield return w;
		loadingEffectScript.numImagesLoading -=1;
		
		if(w.error != null) {
			print(w.error);
			yield break;
		}

        print("refreshWorksheet" + w.text);
		
		JSONNode data = SimpleJSON.JSON.Parse(w.text);
        string status = null;
        status = data["teacher"]["status"];

        if (status == "Ok")
        {
            PlayerPrefs.SetString("recebeDados",w.text);

            print("refreshWorksheet: recebeDados"+PlayerPrefs.GetString("recebeDados")); 
        }
			
	} 

     public void openPanel()
    {      
        Panel_joinSubject.SetActive(true);

        blocker.SetActive(true);
    }

    public void closePanel()
    {
        Panel_joinSubject.SetActive(false);

        blocker.SetActive(false);
    }

    public void LoadScene_worksheet()
    {
        SceneManager.LoadScene("choose_worksheet");
    }
}
