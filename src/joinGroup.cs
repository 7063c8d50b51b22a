/*
 * Lets a user type a group code into a panel, send it to the server's add_groupcode endpoint and,
 * on success, refresh the cached account data. onClick_JoinGroup opens the panel. onClick_AddGroup
 * disables submit and starts AddGroup, which shows its result through the shared
 * txtWarning/imgWarning pair that disable_imgWarning hides two seconds later. After a success,
 * AddGroup waits for refreshWorksheet, which overwrites the recebeDados preference that Start
 * reads, before closing the panel and enabling the next-scene button. Every request is bracketed
 * by a paired increment and decrement of the loading effect's counter.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
 
[System.Serializable]
public class joinGroup : MonoBehaviour {
    private string code_country;
    private string id_teacher;

	private JSONNode data;
	
	private string URL_main_address;

	public Button btn_join_group;
    public InputField InputField_group;
	public Button btn_submit;
	public Text labelInputFieldGroup;
	
	public GameObject blocker;

    private string invalidGroupCode;
    private string groupAdded;
	private string chooseGroup;

    private object id_user;

    public RawImage imgWarning;
    public Image warningFalse;
    public Image warningTrue;
    
    public Text txtWarning;

	public Button btn_nextScene;

    public GameObject Panel_joinGroup;

    private language LANG_SETTINGS;
    private LoadingEffect loadingEffectScript;  

    /// <summary>
    /// The base URL set here is overwritten in Awake by the stored url_main_address preference, so
    /// requests use the stored value.
    /// </summary>
    public joinGroup()
    {
        URL_main_address = "http://203.0.113.10/milageapp/";

    }

    public void Awake()
    {
        URL_main_address = PlayerPrefs.GetString("url_main_address");

        // If no object carries the LoadingEffect tag, FindWithTag returns null and GetComponent
        // throws, so that object must be in the scene.
        loadingEffectScript = GameObject.FindWithTag("LoadingEffect").GetComponent<LoadingEffect>();  
    }
	
	public void Start () 
	{ 	
        language_settings();

        // The blocker sits behind the panel, so a click outside the panel closes it without
        // submitting.
        blocker.GetComponent<Button>().onClick.AddListener(closePanel);
        
        // Reads the cached server response saved at login, the same entry that refreshWorksheet
        // replaces after a successful join.
        JSONNode data = SimpleJSON.JSON.Parse(PlayerPrefs.GetString("recebeDados"));

        code_country = data["teacher"]["code_country"];
        id_teacher = data["teacher"]["id_teacher"];
	}

	/// <summary>
	/// Resolves the localized messages once, from the language component on this GameObject, before
	/// any submission can show them.
	/// </summary>
	public void language_settings()
	{
		LANG_SETTINGS = GetComponent<language>();

		groupAdded = LANG_SETTINGS.getText("txtcodegroupsucess");
		chooseGroup = LANG_SETTINGS.getText("txtfillfieldwarning");
        invalidGroupCode = LANG_SETTINGS.getText("txtcodegroupvalidate");
	}

    public void onClick_JoinGroup()
    {
        btn_submit.interactable = true;
        openPanel();
    }

    public void onChange_inputField_group()
    {
        // Upper-cases the typed code as it changes, so "ab12" is sent as "AB12". Re-enabling
        // submit lets the user retry after a failed attempt.
        InputField_group.text = InputField_group.text.ToUpper();
        btn_submit.interactable = true;
    }

    public void onClick_AddGroup()
    {
        // Submit stays disabled while the request runs, so one click gives one request. Only a
        // network failure or an edit to the field turns it back on.
        btn_submit.interactable = false;
        StartCoroutine(AddGroup());
    }
	
	public IEnumerator AddGroup() {

		// An empty field sends nothing and shows the chooseGroup warning instead.
		if(InputField_group.text != string.Empty)
		{
            id_user = PlayerPrefs.GetString("current_id_user");

            string url = URL_main_address+"add_groupcode?group_code=" + WWW.EscapeURL(InputField_group.text) + "&id_user="+id_user;

            print("URL: " + url);

			// The counter must be decremented after every yield on w, or the loading effect stays
			// visible.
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

            // Only this exact status string counts as an invalid code; any other value is treated
            // as a successful join.
            if (status == "GROUP CODE DOES NOT EXIST")
            {
                txtWarning.gameObject.SetActive(true);
                imgWarning.gameObject.SetActive(true);
                txtWarning.text = invalidGroupCode;

                warningTrue.gameObject.SetActive(false);
                warningFalse.gameObject.SetActive(true);

                StartCoroutine(disable_imgWarning());
            }
            else
            {
                txtWarning.gameObject.SetActive(true);
                imgWarning.gameObject.SetActive(true);
                txtWarning.text = groupAdded;

                warningTrue.gameObject.SetActive(true);
                warningFalse.gameObject.SetActive(false);

                StartCoroutine(disable_imgWarning());

                // Waiting here means the cached data is updated before the next-scene button is
                // enabled. The two-second wait then matches disable_imgWarning's timer, so the
                // success message is still visible until the panel closes.
                yield return StartCoroutine(refreshWorksheet());

                yield return new WaitForSeconds(2);

                closePanel();

                InputField_group.text = string.Empty;
                
                btn_nextScene.interactable = true;
			}
		}
		else
		{
			txtWarning.gameObject.SetActive (true);
			txtWarning.text = chooseGroup;

			imgWarning.gameObject.SetActive(true);

			warningTrue.gameObject.SetActive(false);
            warningFalse.gameObject.SetActive(true);

            StartCoroutine(disable_imgWarning());
		}

	}

    /// <summary>
    /// Hides the warning two seconds after it was shown. When calls overlap, each one hides the
    /// warning on its own timer, so an earlier call can hide a newer message early.
    /// </summary>
    public IEnumerator disable_imgWarning()
    {
        yield return new WaitForSeconds(2);

        txtWarning.gameObject.SetActive(false);

        imgWarning.gameObject.SetActive(false);
    }

    public void openPanel()
    {      
        Panel_joinGroup.SetActive(true);

        blocker.SetActive(true);
    }

    public void closePanel()
    {
        Panel_joinGroup.SetActive(false);

        blocker.SetActive(false);
    }

    /// <summary>
    /// Posts the stored password in the form body and the escaped email in the query. A network
    /// error leaves the cache unchanged, and the response is stored only when teacher.status is
    /// "Ok".
    /// </summary>
    public IEnumerator refreshWorksheet() {
    	
		string user_email = PlayerPrefs.GetString("user_email");
		string user_password = PlayerPrefs.GetString("user_password");
		
		string URL = URL_main_address+"refresh_form_subjects?email=" + WWW.EscapeURL(user_email);
		WWWForm form = new WWWForm();
		form.AddField("pass", user_password);

		loadingEffectScript.numImagesLoading +=1;			
		WWW w = new WWW(URL, form);
		yield return w;
		loadingEffectScript.numImagesLoading -=1;
		
		print ("login: url = " + URL_main_address+"refresh_form_subjects?email=" + WWW.EscapeURL(user_email));
		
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
}
