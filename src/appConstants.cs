/*
 * Builds the local file paths where a worksheet's resources are saved and loaded, works out which
 * server base address the app uses, and maps difficulty levels to colours. Call
 * setOfflineWorksheetId first, because the save and load path builders read the worksheet id it
 * stores. The load variants add a file-URL prefix to the save paths. The connectivity check and
 * setupServerAddress are coroutines that leave their results in PlayerPrefs under the keys
 * "thereIsInternet", "url_main_address" and "url_secondary_address". ServerAddress only returns a
 * resolved value after setupServerAddress has finished.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;

[System.Serializable]
public class appConstants : MonoBehaviour
{
    /// <summary>
    /// Built-in default server bases, used when PlayerPrefs holds no saved address or when both
    /// servers fail to answer. Each ends in a slash, so a path can be appended directly.
    /// </summary>
    private string URL_main_address = "http://203.0.113.10/milageapp/";
    private string URL_secondary_address = "http://203.0.113.11/milageapp2/";
    private string worksheetsOfflineRootFolder = "/worksheets";
    private string worksheetsOfflineFolder = "/worksheet_";
    private string questionOfflineName = "/question_";
    private string instructionsOfflineName = "/instruct_";
    private string answerOfflineName = "/answer_";
    private string conciseOfflineName = "/concise_";
    private string detailedOfflineName = "/detailed_";
    private string linkPDFOfflineName = "/pdf_";
    /// <summary>
    /// Shared by every save and load path builder. It stays null until setOfflineWorksheetId is
    /// called, and a null id concatenates as empty text.
    /// </summary>
    private string offlineWorksheetId;
    private string OSX_PREFIX = "file://";
    [System.NonSerialized]public static int WORKSHEET_DIFF_TITLE = 0;
	[System.NonSerialized]public static int WORKSHEET_DIFF_BEGINNER = 1;
	[System.NonSerialized]public static int WORKSHEET_DIFF_INTERMEDIATE = 2;
	[System.NonSerialized]public static int WORKSHEET_DIFF_ADVANCED = 3;
	[System.NonSerialized]public static int WORKSHEET_DIFF_EXAM = 4;
	[System.NonSerialized]public static int WORKSHEET_DIFF_GEOCACHING = 5;
    [System.NonSerialized]public static int WORKSHEET_DIFF_REPEAT = 6;
    /// <summary>
    /// Indexed by the WORKSHEET_DIFF_ values, so the array order must match them: 0 to 6 runs
    /// black, green, yellow, red, cyan, then two custom colours.
    /// </summary>
    private Color[] diffColor = { Color.black, Color.green, Color.yellow, Color.red, Color.cyan, new Color(1.0f, 0.816f, 0.495f, 1.0f), new Color(0.83f, 0.54f, 1.0f, 1.0f) };

    public virtual string getWorksheetsOfflineRootFolder(){ 
        return Application.persistentDataPath + worksheetsOfflineRootFolder; 
    }
    public virtual string getWorksheetsOfflineFolder(string id) { 
        // For example, id "12" gives persistentDataPath + "/worksheets/worksheet_12".
        return Application.persistentDataPath + worksheetsOfflineRootFolder + worksheetsOfflineFolder + id;
    }

    /// <summary>
    /// Records the current worksheet and returns its folder, so callers can create the folder
    /// before saving files into it.
    /// </summary>
    public virtual string setOfflineWorksheetId(string id) {
        offlineWorksheetId = id;
        return getWorksheetsOfflineFolder(id);
    }

    public virtual string saveQuestionFile(string id) {
        // After setOfflineWorksheetId("12"), id "3" gives
        // ".../worksheets/worksheet_12/question_3". The sibling methods differ only in their
        // prefix.
        return getWorksheetsOfflineFolder(offlineWorksheetId) + questionOfflineName + id;
    }

    public virtual string saveInstructionsFile(string id) {
        return getWorksheetsOfflineFolder(offlineWorksheetId) + instructionsOfflineName + id;
    }
    public virtual string saveAnswerFile(string id) {
        return getWorksheetsOfflineFolder(offlineWorksheetId) + answerOfflineName + id;
    }
    public virtual string saveConciseFile(string id) {
        return getWorksheetsOfflineFolder(offlineWorksheetId) + conciseOfflineName + id;
    }
    public virtual string saveDetailedFile(string id) {
        return getWorksheetsOfflineFolder(offlineWorksheetId) + detailedOfflineName + id;
    }
    public virtual string saveLinkPDFFile(string id) {
        return getWorksheetsOfflineFolder(offlineWorksheetId) + linkPDFOfflineName + id;
    }

    public virtual string loadQuestionFile(string id) {
        // Adds the file-URL prefix so the path can be passed to a WWW request to read the local
        // file back.
        return OSX_PREFIX + saveQuestionFile(id);
    }

    public virtual string loadInstructionsFile(string id) {
        return OSX_PREFIX + saveInstructionsFile(id);
    }
    public virtual string loadAnswerFile(string id) {
        return OSX_PREFIX + saveAnswerFile(id);
    }
    public virtual string loadConciseFile(string id) {
        return OSX_PREFIX + saveConciseFile(id);
    }
    public virtual string loadDetailedFile(string id) {
        return OSX_PREFIX + saveDetailedFile(id);
    }
    public virtual string loadLinkPDFFile(string id) {
        return OSX_PREFIX + saveLinkPDFFile(id);
    }

    /// <summary>
    /// Probes a well-known public site and records "True" or "False" as text under
    /// "thereIsInternet". The caller must wait for this coroutine to finish before reading the key.
    /// </summary>
    public virtual IEnumerator thereIsInternet() {
        string URL_internet_address = "http://www.google.com";
        WWW w = new WWW(URL_internet_address);
        yield return w;
        print("thereIsInternet: url = " + URL_internet_address);
        
        if (w.error != null) {
            print ("thereIsInternet: error");
            print (w.error); 
            PlayerPrefs.SetString("thereIsInternet", "False");
        }
        else {
            PlayerPrefs.SetString("thereIsInternet", "True");
        }

    }

    public virtual IEnumerator setupServerAddress() {
        // Waiting here guarantees that "thereIsInternet" is up to date before it is read on the
        // next line.
        yield return StartCoroutine(thereIsInternet());
        bool there_is_internet = PlayerPrefs.GetString("thereIsInternet") == "True";
        if (there_is_internet)  {
            print("THERE IS INTERNET");
        }
        else {
            print("THERE IS NO INTERNET");
        }

    
        string my_URL_main_address = PlayerPrefs.GetString("url_main_address");
        string set_URL_main_address = string.Empty;
        string set_URL_secondary_address = string.Empty;

        print("my_URL_main_address: url = " + my_URL_main_address);
        // A previously saved address takes precedence over the built-in default.
        if (my_URL_main_address != string.Empty)
            set_URL_main_address = my_URL_main_address;
        else
            set_URL_main_address = URL_main_address;
        print("URL_main_address: url = " + set_URL_main_address);
        string URL = set_URL_main_address + "find_configuration?";
        print("URL: url = " + URL);

        WWW w = new WWW(URL);
        yield return w;
        print("login: url = " + URL);
        // When there is no internet, neither branch runs, so the saved addresses are left as they
        // were.
        if (there_is_internet && w.error != null) {
            
            print (w.error); 

            string my_URL_secondary_address = PlayerPrefs.GetString("url_secondary_address");
            if (my_URL_secondary_address != string.Empty)
                set_URL_secondary_address = my_URL_secondary_address;
            else
                set_URL_secondary_address = URL_secondary_address;

            URL = set_URL_secondary_address + "find_configuration?";
            print("secondary_address: " + PlayerPrefs.GetString("URL") + "   " + URL);
            w = new WWW(URL);
            yield return w;
            print("login: url = " + URL);
            
            // If both servers fail, the saved addresses are reset to the built-in defaults, so the
            // next run starts from them.
            if (w.error != null) {
                //if server secondary is not running or don't work, save default server in local server
                PlayerPrefs.SetString("url_main_address", URL_main_address);
                PlayerPrefs.SetString("url_secondary_address", URL_secondary_address);
                print (w.error); 
            }
            else {
                //else the server is working, save secondary server in local server and download configuration
                PlayerPrefs.SetString("url_main_address", set_URL_secondary_address);
            
                JSONNode data = JSON.Parse(w.text);
                string status = (string)data["status"];
                if (status == "Ok")
                    PlayerPrefs.SetString("url_secondary_address", (string)data["server_configuration"]["secondary_http"]);
            }
        }
        else if (there_is_internet) {
            //if web is online, connect to it
            PlayerPrefs.SetString("url_main_address", set_URL_main_address);
            JSONNode data = JSON.Parse(w.text);
            string status = (string)data["status"];
            if (status == "Ok") {
                PlayerPrefs.SetString("url_main_address", (string)data["server_configuration"]["primary_http"]);
                PlayerPrefs.SetString("url_secondary_address", (string)data["server_configuration"]["secondary_http"]);
            }
        }
        print("setupServerAddress: " + PlayerPrefs.GetString("url_main_address") + "   " + PlayerPrefs.GetString("url_secondary_address"));
    }

    public virtual string ServerAddress() {
        // Returns an empty string if setupServerAddress has never stored an address.
        return PlayerPrefs.GetString("url_main_address");
    }

    public virtual Color getColorByValue(int val) {
        // No range check is done: a value outside 0 to 6 throws IndexOutOfRangeException.
        return diffColor[val];
    }

    public virtual Color getColorByValue(string val) {
        // A null or unparseable string leaves d at 0, so "abc" gives black. A number such as "3"
        // gives red.
        int d = 0;
        if (val != null)
            int.TryParse(val, out d);
        return getColorByValue(d);
    }

    public virtual void Main(){}
}
