using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using Boo.Lang;

[System.Serializable]
public class rateWorksheet : MonoBehaviour
{
    [System.NonSerialized]
    public static bool isRated;


    public GameObject panel_rateStars;
    public Text inputFieldStars;
    public GameObject txt_warningStars;


    private string URL_main_address = "http://203.0.113.10/milageapp/";

    //GLOBALS
    private appConstants MILAGE_GLOBALS;
    private play_questions dataScript;

    public virtual void Awake()
    {
        //fetch globals
        MILAGE_GLOBALS = GetComponent<appConstants>();
        if (MILAGE_GLOBALS != null)
            URL_main_address = MILAGE_GLOBALS.ServerAddress();

        //fetch scripts
        dataScript = GetComponent<play_questions>();
        if (dataScript != null)
            dataScript.callBack_setActive_panel_rateStars = this.setActive_panel_rateStars;

        // Runs last, so the address stored in PlayerPrefs under "url_main_address" replaces any
        // address taken from appConstants above.
        URL_main_address = PlayerPrefs.GetString("url_main_address");
    }

    public virtual void setActive_panel_rateStars()
    {
        panel_rateStars.gameObject.SetActive(true);
    }

    public virtual void onClickSubmitStars()
    {
        getStarPoints();
        // A count of zero means no star was picked, so only the warning shows and nothing is sent.
        if (getStarPoints() == 0)
        {
            txt_warningStars.SetActive(true);
            StartCoroutine(waitSeconds_warning());
        }
        else
        {
            // StartCoroutine runs the method up to its first yield at once, so the query string is
            // built from the stars and comment before the panel is hidden.
            StartCoroutine(uploadWorksheetRating());
            panel_rateStars.gameObject.SetActive(false);
            dataScript.clearConfirmState();
        }
    }

    public virtual int getStarPoints()
    {
        int numberOfActiveStars = 0;
        // Checks the five star images under the third child of the panel's first child. A star
        // counts when its tint is anything other than opaque white, so three tinted stars return
        // 3.
        for (int i = 4; i >= 0; i--)
        {
            Color image_yellowStar = panel_rateStars.transform.GetChild(0).transform.GetChild(2).transform.GetChild(i).gameObject.GetComponent<RawImage>().color;
            if (image_yellowStar != new Color(1.0f, 1.0f, 1.0f, 1.0f))
                numberOfActiveStars++;
        }
        return numberOfActiveStars;
    }

    public virtual IEnumerator uploadWorksheetRating()
    {

        string urlArgs =
            "upload_worksheet_rating?"
            + "id_worksheet="
            + getIdWorksheet()
            + "&id_user="
            + getIdUser()
            + "&rating="
            + getStarPoints()
            + "&comment="
            + WWW.EscapeURL(inputFieldStars.text)
            + "&date=" + getDate()
            + "&time=" + getTime();

        // In offline mode the finished query string goes to play_questions for storage instead of
        // being requested.
        if (dataScript != null && dataScript.isOffline)
            dataScript.saveRatingOffline(urlArgs);
        else
        {
            print("uploadWorksheetRating:" + URL_main_address + urlArgs);
            var w = new WWW(URL_main_address + urlArgs);
            yield return w;
            // On a request error the message is printed and the coroutine ends without retrying.
            if (w.error != null)
            {
                print("uploadWorksheetRating error:" + w.error);
                w.Dispose();
                yield break;
            }
            w.Dispose();
            w = null;
        }
    }

    public virtual string getIdWorksheet()
    {
        return PlayerPrefs.GetString("current_id_worksheet");
    }

    public virtual string getIdUser()
    {
        return PlayerPrefs.GetString("current_id_user");
    }

    public virtual string getTime()
    {
        System.DateTime todayTime = System.DateTime.Now;
        // Builds zero-padded 24-hour time, with the colons escaped for the query string.
        string currentTime = WWW.EscapeURL(System.String.Format("{0:D2}:{1:D2}:{2:D2}", todayTime.Hour, todayTime.Minute, todayTime.Second));
        return currentTime;
    }

    public virtual string getDate()
    {
        System.DateTime todayDate = System.DateTime.Now;
        // Builds day/month/year with two-digit day and month, with the slashes escaped for the
        // query string.
        string currentDate = WWW.EscapeURL(System.String.Format("{0:D2}/{1:D2}/{2:D2}", todayDate.Day, todayDate.Month, todayDate.Year));
        return currentDate;
    }

    public virtual IEnumerator waitSeconds_warning()
    {
        // Hides the warning two seconds after it was shown.
        yield return new WaitForSeconds(2);
        txt_warningStars.gameObject.SetActive(false);
    }
}
