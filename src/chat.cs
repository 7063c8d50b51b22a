/*
 * Runs a chat panel for a teacher user. It reads the teacher's identity from JSON kept in
 * PlayerPrefs, sends GET query URLs to the server to upload and fetch messages, and builds prefab
 * rows under content_chat. BtnGetChat resets the message window to 1..11, starts a fetch through
 * updateData, and schedules RefreshChat every chatUpdateTime seconds. GetChat fills four parallel
 * arrays, which initPanelChat then turns into rows. Sending goes from UploadChat to
 * initPanelAddNewMsg, which shows the message locally before UploadNewMsg sends it. The id fields,
 * dropDownChatValue and the date and hours strings are shared state that each request sets again
 * before using.
 */
using UnityEngine;
using System.Collections;
using SimpleJSON;
using UnityEngine.UI;
using System;
using System.Text;
using System.Runtime.Serialization.Json;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Expects a refresh_data component on the same GameObject, which Awake fetches with GetComponent.
/// </summary>
[System.Serializable]
public class chat : MonoBehaviour {

   

    public InputField InputFieldMessage;
    public Dropdown DropdownChat;
     public Dropdown Dropdown_year;
    public Text txtChatInfo;
    public Button btnChat;
    public Button btnSendChat;
    /// <summary>
    /// Set from DropdownChat indices 0 to 3 as PRIVATE, TEACHER, SCHOOL or COUNTRY. Any other index
    /// leaves the previous value in place.
    /// </summary>
    string dropDownChatValue;
    string id_School;
    string id_country;
    string user_nickname;
    string user_id;

    string id_year;
    string my_group_name;
    string country_name;
    string school_name;


     /// <summary>
     /// Interval in seconds for InvokeRepeating of RefreshChat, parsed from
     /// milage_config.chat_update_time.
     /// </summary>
     int chatUpdateTime;

       /// <summary>
       /// Written by UpdateDate just before each use. date is compared with the server's date
       /// strings in initPanelChat.
       /// </summary>
       string date;
    string hours;
    
    System.DateTime timestamp;

    int years_count;
    /// <summary>
    /// Number of entries in the last get_chat response. It decides paging, the older-messages
    /// button and scrolling to the bottom.
    /// </summary>
    int chatsCount;
    int contador;

    //info Panel 
    public GameObject PanelChat;
    public GameObject prefabChatMsg;
    public GameObject prefabchatDate;
    public GameObject prefabchatNickname;
    public GameObject content_chat;

    /// <summary>
    /// The window sent as initial and final to get_chat. MsgsGetMore moves both bounds by
    /// add_msgs_number: 1..11 becomes 11..21, then 21..31.
    /// </summary>
    public int MsgsFirstNumberToGet = 1;
    public int MsgsLastNumberToGet = 11;
    public  int add_msgs_number=10;
    public Button btnOldMsgs;
    public ScrollRect ScrollbarChat;
    /// <summary>
    /// Parallel arrays: index i in each holds the date, message, time and nickname of the same chat
    /// entry.
    /// </summary>
    UnityScript.Lang.Array chatDate_array = new UnityScript.Lang.Array();
    UnityScript.Lang.Array chatMessage_array = new UnityScript.Lang.Array();
    UnityScript.Lang.Array chatTime_array = new UnityScript.Lang.Array();
    UnityScript.Lang.Array chatNickname_array = new UnityScript.Lang.Array();
    UnityScript.Lang.Array group_name_array = new UnityScript.Lang.Array();

    int years_dropdownValue;

    /// <summary>
    /// Holds the teacher JSON after Awake or updateData, but GetChat replaces it with the chat
    /// response. chatInfoOld reads data["years"] and so depends on which parse came last.
    /// </summary>
    JSONNode data;
    refresh_data dataScript;
    /// <summary>
    /// Replaced in Awake by the url_main_address value from PlayerPrefs.
    /// </summary>
    string URL_main_address = "http://203.0.113.10/milageapp/";
    int id_teacher_group;
    int id_group;

	// Use this for initialization
	public virtual void Awake () {
        PanelChat.SetActive(false);

        dataScript = GetComponent<refresh_data>();
        // recebeDados holds JSON text with teacher, years and milage_config sections. The reads
        // below take ids and names from the teacher section.
        string data_recebido = PlayerPrefs.GetString("recebeDados");
        data = JSON.Parse(data_recebido);
        years_count = data["years"].Count;
        print("CHAT years_count:" + years_count);
        country_name = data["teacher"]["country_name"];
        school_name = data["teacher"]["school_name"];
        user_id = data["teacher"]["id_teacher"];
        user_nickname = data["teacher"]["first_last_name"];
        id_School = data["teacher"]["id_school"];
        id_country = data["teacher"]["code_country"];
     
        chatUpdateTime = UnityScript.Lang.UnityBuiltins.parseInt((string)data["milage_config"]["chat_update_time"]);

        // Read here so the address set by another scene is picked up when this component wakes.
        URL_main_address = PlayerPrefs.GetString("url_main_address");//change URL in Awake because change focus from other scene
    }

    /// <summary>
    /// Parses the PlayerPrefs JSON again, as Awake does, then starts a fetch and updates the
    /// header. GetChat runs as a coroutine, so chatInfo runs before the response arrives.
    /// </summary>
    public virtual void updateData()
    {
        string data_recebido = PlayerPrefs.GetString("recebeDados");
        data = JSON.Parse(data_recebido);
        print("CHAT,recebeDados:" + data_recebido);
        years_count = data["years"].Count;
       print("years_counttttttt" + years_count);
        country_name = data["teacher"]["country_name"];
        school_name = data["teacher"]["school_name"];
        user_id = data["teacher"]["id_teacher"];
        user_nickname = data["teacher"]["first_last_name"];
        id_School = data["teacher"]["id_school"];
        id_country = data["teacher"]["code_country"];
        chatUpdateTime = UnityScript.Lang.UnityBuiltins.parseInt((string)data["milage_config"]["chat_update_time"]);
        StartCoroutine(GetChat());
        chatInfo();
    }


    //ACTIVAR E DESATIVAR O PAINEL DO CHAT    
    public virtual void btnActiveOrDisable_PanelChat()
    {
        if (PanelChat.activeInHierarchy == true)
        {
            PanelChat.SetActive(false);
        }
        else
        {
            PanelChat.SetActive(true);
        }
    }

    public virtual void btn_sendMessage()
    {
        StartCoroutine(UploadChat());
    }

    /// <summary>
    /// Sends the typed message. When the window end is 11 or more, the message is instead shown
    /// locally and uploaded through initPanelAddNewMsg, and the rest of this method is skipped.
    /// </summary>
    public virtual IEnumerator UploadChat()
    {

        //verifica se numero de mensagens ja atingeu maximo
        if (MsgsLastNumberToGet >= 11)
        {
            initPanelAddNewMsg();
            yield break ;
        }
     

        // In choose_worksheet the year and group ids come from refresh_data. In other scenes they
        // come from PlayerPrefs, where int.Parse needs numeric strings.
        if(SceneManager.GetActiveScene().name == "choose_worksheet")
        {
            id_year = "" + dataScript.getIdYear();
            id_teacher_group = int.Parse(dataScript.getSubjectData("id_teacher_group"));
            id_group = int.Parse(dataScript.getSubjectData("id_group"));
        }
        else
        {
            id_year = PlayerPrefs.GetString("id_year_vista1_5");
            id_teacher_group = int.Parse(PlayerPrefs.GetString("id_teacher_group"));
            id_group = int.Parse(PlayerPrefs.GetString("id_group"));
        }

        if(DropdownChat.value == 0)
        {
            dropDownChatValue = "PRIVATE";
        }
        else if(DropdownChat.value == 1)
        {
            dropDownChatValue = "TEACHER";
        }
        else if(DropdownChat.value == 2)
        {
            dropDownChatValue = "SCHOOL";
        }
        else if(DropdownChat.value == 3)
        {
            dropDownChatValue = "COUNTRY";
        }

        // Escaping keeps spaces, ampersands and similar characters in the message from breaking
        // the query string.
        string inputFieldMessage = WWW.EscapeURL(InputFieldMessage.text);
        print("InputFieldMessage.text" + InputFieldMessage.text);
        UpdateDate();
        // All fields go in the query string of one GET request, with date and time taken from the
        // device clock by UpdateDate.
        string url = URL_main_address + "upload_chat?msg=" + inputFieldMessage + "&which_chat=" + dropDownChatValue + "&id_school=" + id_School + "&code_country=" + id_country + "&id_user=" + user_id + "&date=" + date + "&time=" + hours+"&id_year="+id_year +"&id_teacher_group="+id_teacher_group+"&id_group="+id_group + "&what_todo=NEWCHAT";
        print("url" + url);
        WWW w = new WWW(url);
        

        yield return w;

        if (w.error != null)
        {
            Debug.Log(w.error);
        }
        else
        {
            Debug.Log(w.text);
        }
        // Cleared after the request finishes, whether or not it failed.
        InputFieldMessage.text = string.Empty;
       
        // Fetches again so the panel shows the server's view including the new message.
        StartCoroutine(GetChat());
         chatInfo();
      

    }

    public virtual void BtnGetChat()
    {
        //Reset values for messages 

        MsgsFirstNumberToGet = 1;
        MsgsLastNumberToGet = 11;
        // Hidden until the user scrolls near the top of a full page, per
        // ScroolViewChatOnValueChange.
        btnOldMsgs.gameObject.SetActive(false);
        updateData();
        if (btnChat.interactable == true)
        {
            // Cancelling first keeps repeated presses from stacking several repeating refreshes. A
            // non-interactable chat button stops periodic refreshing.
            CancelInvoke("RefreshChat");
            InvokeRepeating("RefreshChat", chatUpdateTime, chatUpdateTime);
        }
        else
        {
           
            CancelInvoke("RefreshChat");

          

        }
        DropdownChat.RefreshShownValue();
    }

    // the periodic refresh: the newest messages again, in place of those shown
    public virtual void RefreshChat()
    {
        // Clears the rendered rows before the new fetch so rows are not duplicated.
        destroyPanelChat();
        MsgsFirstNumberToGet = 1;
        MsgsLastNumberToGet = 11;
        StartCoroutine(GetChat());
    }

    public virtual IEnumerator GetChat()
    {
        if (SceneManager.GetActiveScene().name == "choose_worksheet")
        {
            id_year = "" + dataScript.getIdYear();
            print(dataScript.getSubjectData("id_teacher_group"));
            id_teacher_group = int.Parse(dataScript.getSubjectData("id_teacher_group"));
            id_group = int.Parse(dataScript.getSubjectData("id_group"));
        }
        else
        {
            id_year = PlayerPrefs.GetString("id_year_vista1_5");
            id_teacher_group = int.Parse(PlayerPrefs.GetString("id_teacher_group"));
            id_group = int.Parse(PlayerPrefs.GetString("id_group"));
        }
        // Emptied before the request, so after a failed request the arrays stay empty and the
        // panel is not rebuilt.
        chatMessage_array.Clear();
        chatTime_array.Clear();
        chatDate_array.Clear();
        chatNickname_array.Clear();

        if (DropdownChat.value == 0)
        {
            dropDownChatValue = "PRIVATE";
        }
        else if(DropdownChat.value == 1)
        {
            dropDownChatValue = "TEACHER";
        }
        else if(DropdownChat.value == 2)
        {
            dropDownChatValue = "SCHOOL";
        }
        else if(DropdownChat.value == 3)
        {
            dropDownChatValue = "COUNTRY";
        }
        string url = URL_main_address + "get_chat?which_chat=" + dropDownChatValue + "&initial=" + MsgsFirstNumberToGet + "&final=" + MsgsLastNumberToGet + "&id_user=" + user_id+"&id_year="+id_year+
          "&id_school="+id_School+"&code_country="+id_country+"&id_teacher_group="+id_teacher_group+"&id_group="+id_group + "&what_todo=NEWCHAT";
        print("url"+ url);
        WWW w = new WWW(url);
        yield return w;

        // On a network error nothing is rendered and the old rows remain on screen.
        if (w.error != null)
        {
            Debug.Log(w.error);
            yield break;
        }

        // Overwrites the teacher JSON stored in data with the chat response.
        data = JSON.Parse(w.text);
        chatsCount = data["chats"].Count;
        print("chatsCount"+ chatsCount);

        // Copies date, mensagem, time and nickname of entry i into the four arrays at the same
        // position.
        for (int i = 0; i <= chatsCount; i++)
        {
            string chatDate = data["chats"][i]["date"];
            chatDate_array.push(chatDate);

            string chatMensagem = data["chats"][i]["mensagem"];
            chatMessage_array.push(chatMensagem);

            string chatTime = data["chats"][i]["time"];
            chatTime_array.push(chatTime);

            string chatNickname = data["chats"][i]["nickname"];
            chatNickname_array.push(chatNickname);


        }


      

            // initPanelChat iterates only up to chatsCount - 1.
            initPanelChat();
 

    }

    /// <summary>
    /// Removes child objects 1 to 3, then requests the next older window if the last response
    /// filled a page. For example, 10 or more entries move 1..11 to 11..21.
    /// </summary>
    public virtual void MsgsGetMore()
    {
        destroyOlderMsg();
        if (chatsCount >= add_msgs_number)
        {
            MsgsLastNumberToGet = MsgsLastNumberToGet + add_msgs_number;
            MsgsFirstNumberToGet = MsgsFirstNumberToGet + add_msgs_number;
            StartCoroutine(GetChat());

        }
        else
        {
            btnOldMsgs.gameObject.SetActive(false);
        }
    }




    public virtual void onValueChange_inputFieldMessage()
    {
        //if inputFieldMessage is empty , disable Send Button
        if(InputFieldMessage.text == string.Empty)
        {
            btnSendChat.interactable = false;
        }
        else
        {
            btnSendChat.interactable = true;
        }
    }


    public virtual void ScroolViewChatOnValueChange()
    {
        print(chatsCount >= add_msgs_number);
        // The vertical scrollbar value is 1 at the top and 0 at the bottom. The button appears
        // only when the last fetch had at least add_msgs_number entries and the view is within the
        // top 5%.
        if ((chatsCount >= add_msgs_number) &&( ScrollbarChat.verticalScrollbar.value >= 0.95f)){

                btnOldMsgs.gameObject.SetActive(true);
            }
            else
            {
                btnOldMsgs.gameObject.SetActive(false);
        }



    }


    //instantiate prefabs for a new message
    public virtual void initPanelAddNewMsg()
    {


        // All three rows of a locally added message share this name.
        string ParentName = "novaMsg";
        GameObject chatDate_Objs = Instantiate(prefabchatDate);
        chatDate_Objs.transform.SetParent(content_chat.transform, false);
        // Appended after the existing rows, in the order date, nickname, message, so the new
        // message appears at the bottom.
        chatDate_Objs.transform.SetAsLastSibling();
        chatDate_Objs.name = ParentName;

        GameObject chatNickname_Objs = Instantiate(prefabchatNickname);
        chatNickname_Objs.transform.SetParent(content_chat.transform, false);
        chatNickname_Objs.transform.SetAsLastSibling();
        chatNickname_Objs.name = ParentName;
        (chatNickname_Objs.transform.Find("chatName").GetComponentInChildren(typeof(Text)) as Text).text = "" + user_nickname;


        GameObject chatMsg_Objs = Instantiate(prefabChatMsg);
        chatMsg_Objs.transform.SetParent(content_chat.transform, false);
        chatMsg_Objs.transform.SetAsLastSibling();
        chatMsg_Objs.name = ParentName;
        (chatMsg_Objs.transform.Find("txtChatMsg").GetComponentInChildren(typeof(Text)) as Text).text = "" + InputFieldMessage.text;





        UpdateDate();
        (chatDate_Objs.transform.Find("chatDate").GetComponentInChildren(typeof(Text)) as Text).text = "" + hours;

        // Sets the content's local y to 1000 before the optional scroll to the bottom.
        Vector3 temp = content_chat.transform.localPosition;
        temp.y = 1000;
        content_chat.transform.localPosition = temp;


        // Scrolls to the bottom only when the last fetch returned at least as many entries as the
        // window end.
        if (chatsCount >= (MsgsLastNumberToGet))
        {
            ScroolBarBottom();
        }


        // UploadNewMsg reads InputFieldMessage.text when it runs. The local rows have already
        // copied the text.
        StartCoroutine(UploadNewMsg());
    }

    /// <summary>
    /// Repeats UploadChat's request without the window check and without fetching again afterwards.
    /// </summary>
    public virtual IEnumerator UploadNewMsg()
    {
        if (SceneManager.GetActiveScene().name == "choose_worksheet")
        {
            id_year = "" + dataScript.getIdYear();
            id_teacher_group = int.Parse(dataScript.getSubjectData("id_teacher_group"));
            id_group = int.Parse(dataScript.getSubjectData("id_group"));
        }
        else
        {
            id_year = PlayerPrefs.GetString("id_year_vista1_5");
            id_teacher_group = int.Parse(PlayerPrefs.GetString("id_teacher_group"));
            id_group = int.Parse(PlayerPrefs.GetString("id_group"));
        }
        if (DropdownChat.value == 0)
        {
            dropDownChatValue = "PRIVATE";
        }
        else if (DropdownChat.value == 1)
        {
            dropDownChatValue = "TEACHER";
        }
        else if (DropdownChat.value == 2)
        {
            dropDownChatValue = "SCHOOL";
        }
        else if (DropdownChat.value == 3)
        {
            dropDownChatValue = "COUNTRY";
        }

        string inputFieldMessage = WWW.EscapeURL(InputFieldMessage.text);
        print("InputFieldMessage.text" + InputFieldMessage.text);
        UpdateDate();
        string url = URL_main_address + "upload_chat?msg=" + inputFieldMessage + "&which_chat=" + dropDownChatValue + "&id_school=" + id_School + "&code_country=" + id_country + "&id_user=" + user_id + "&date=" + date + "&time=" + hours + "&id_year=" + id_year + "&id_teacher_group=" + id_teacher_group + "&id_group=" + id_group + "&what_todo=NEWCHAT";
        print("url" + url);
        WWW w = new WWW(url);


        yield return w;

        if (w.error != null)
        {
            Debug.Log(w.error);
        }
        else
        {
            Debug.Log(w.text);
        }
        InputFieldMessage.text = string.Empty;
    }
    /// <summary>
    /// Builds three rows per entry with SetAsFirstSibling in the order message, nickname, date.
    /// After i = 0 and i = 1 the children read date1, nick1, msg1, date0, nick0, msg0, so higher
    /// indices sit higher.
    /// </summary>
    public virtual void initPanelChat()
    {
        print("initpanel");
        // Sets date so each entry's date can be compared with today's.
        UpdateDate();
        for (int i = 0; i <= chatsCount - 1; i++)
        {

            

            GameObject chatMsg_Objs = Instantiate(prefabChatMsg);
            chatMsg_Objs.transform.SetParent(content_chat.transform, false);
            chatMsg_Objs.transform.SetAsFirstSibling();
            chatMsg_Objs.name = "" + i;
            (chatMsg_Objs.transform.Find("txtChatMsg").GetComponentInChildren(typeof(Text)) as Text).text = "" + chatMessage_array[i];

            GameObject chatNickname_Objs = Instantiate(prefabchatNickname);
            chatNickname_Objs.transform.SetParent(content_chat.transform, false);
            chatNickname_Objs.transform.SetAsFirstSibling();
            chatNickname_Objs.name = "" + i;
            (chatNickname_Objs.transform.Find("chatName").GetComponentInChildren(typeof(Text)) as Text).text = "" + chatNickname_array[i];



            GameObject chatDate_Objs = Instantiate(prefabchatDate);
            chatDate_Objs.transform.SetParent(content_chat.transform, false);
            chatDate_Objs.transform.SetAsFirstSibling();
            chatDate_Objs.name = "" + i;




            // String equality: an entry from today shows "time", any other shows "date,time".
            if (object.Equals(date, chatDate_array[i]))
            {
                (chatDate_Objs.transform.Find("chatDate").GetComponentInChildren(typeof(Text)) as Text).text = "" + chatTime_array[i];
            }
            else
            {
                (chatDate_Objs.transform.Find("chatDate").GetComponentInChildren(typeof(Text)) as Text).text = "" + chatDate_array[i] + ","+chatTime_array[i];
            }




            // Messages whose nickname differs from the user's get a blue name, lower-left
            // alignment, white text and a blue image. The user's own messages keep the prefab
            // styling.
            if (!object.Equals(user_nickname, chatNickname_array[i]))
            {
               
                (chatNickname_Objs.transform.Find("chatName").GetComponentInChildren(typeof(Text)) as Text).color = Color.blue;
                (chatNickname_Objs.transform.Find("chatName").GetComponentInChildren(typeof(Text)) as Text).alignment = TextAnchor.LowerLeft;

                (chatMsg_Objs.transform.Find("txtChatMsg").GetComponentInChildren(typeof(Text)) as Text).alignment = TextAnchor.LowerLeft;
                (chatMsg_Objs.transform.Find("txtChatMsg").GetComponentInChildren(typeof(Text)) as Text).color = Color.white;
                (chatMsg_Objs.GetComponentInChildren(typeof(Image)) as Image).color = Color.blue;

             


            }


        }


        


        Vector3 temp = content_chat.transform.localPosition;
        temp.y = 1000;
        content_chat.transform.localPosition = temp;

        if (chatsCount >= (MsgsLastNumberToGet))
        {
            ScroolBarBottom();
        }

        // Moves the older-messages button above all rows, making it child 0, which the destroy
        // methods keep.
        btnOldMsgs.transform.SetAsFirstSibling();
    }

    public virtual void ScroolBarBottom()
    {
        // Forcing a canvas update makes the layout reflect the new rows before the scrollbar is
        // set to 0, the bottom.
        Canvas.ForceUpdateCanvases();
        ScrollbarChat.verticalScrollbar.value = 0;
    }

    //to destroy objects  within folder content_chat except the initial object
    public virtual void destroyPanelChat()
    {
        // Keeps child 0. Unity's Destroy takes effect after the current frame, so childCount and
        // the indices stay stable during the loop.
        if (content_chat.transform.childCount != 0)
        {
            for (int i = 1; i < content_chat.transform.childCount; i++)
            {
                Destroy(content_chat.transform.GetChild(i).gameObject);
            }
        }
    }


    public virtual void destroyOlderMsg()
    {
        // Removes children 1 to 3. content_chat needs at least four children, or GetChild throws.
        // Deferred destruction keeps the indices stable here.
        for (int i = 1; i < 4; i++)
        {
            Destroy(content_chat.transform.GetChild(i).gameObject);
        }
    }



    /// <summary>
    /// Sets the header to teachername_group for PRIVATE and to group_name for TEACHER. SCHOOL and
    /// COUNTRY leave the header text unchanged.
    /// </summary>
    public virtual void chatInfo()
    {
        group_name_array.Clear();
        

        if (SceneManager.GetActiveScene().name == "play_questions")
        {
            years_dropdownValue = PlayerPrefs.GetInt("years_dropdownValue");
        }
        else
        {
            years_dropdownValue = Dropdown_year.value;
        }

        string teachername_group = PlayerPrefs.GetString("teachername_group");

        string groupName = PlayerPrefs.GetString("group_name");

        if (DropdownChat.value == 0)
        {
            txtChatInfo.text = "" + teachername_group;
        }
        else if (DropdownChat.value == 1)
        {
            txtChatInfo.text = "" + groupName;
        }



    }

    /// <summary>
    /// Gathers group_name from every entry of data["years"] and shows the one at the year dropdown
    /// index. The index must be below years_count, and data must still hold the teacher JSON.
    /// </summary>
    public virtual void chatInfoOld()
    {
        group_name_array.Clear();

        if (SceneManager.GetActiveScene().name == "play_questions")
        {
            years_dropdownValue = PlayerPrefs.GetInt("years_dropdownValue");
        }
        else
        {
            years_dropdownValue = Dropdown_year.value;

        }


        if (years_count > 0)
        {
            for (int i = 0; i < years_count; i++)
            {
                my_group_name = data["years"][i]["group_name"];
                group_name_array.push(my_group_name);

            }
           
            txtChatInfo.text = "" + group_name_array[years_dropdownValue];

            print("years_dropdownValue+" + group_name_array[years_dropdownValue] + "_" + years_dropdownValue);

        }




    }

    public virtual void UpdateDate()
    {
        timestamp = DateTime.Now;
        // D2 pads to at least two digits, so month 3 and day 7 give "03" and "07", while the year
        // keeps all its digits. A time of 9:05:02 gives "09:05:02".
        date = string.Format("{0:D2}/{1:D2}/{2:D2}", timestamp.Year, timestamp.Month, timestamp.Day);
        hours = string.Format("{0:D2}:{1:D2}:{2:D2}", timestamp.Hour, timestamp.Minute, timestamp.Second);
    }
}
