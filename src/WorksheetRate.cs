/*
 * Shows a page of ratings and comments for one worksheet, fetched from the server.
 * worksheetRate_download builds a range request from the paging window, parses the JSON into data
 * and calls showComments. showComments copies each comment into parallel arrays, then instantiates
 * up to add_msgs_number rows under the scroll content and fills their texts and star sliders.
 * onClick_btn_msgsGetMore moves the window forward and downloads again. destroyComments clears the
 * rows and resets the window, so it should run before showing a different worksheet.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using UnityScript.Lang;
using Boo.Lang.Runtime;


	[Serializable]
	public class WorksheetRate : MonoBehaviour
	{
	    	/// <summary>
	    	/// Last parsed server response; getUserCommentsCount and getUserCommentsData read from
	    	/// it, and both return 0 or empty while it is null.
	    	/// </summary>
	    	private SimpleJSON.JSONNode data;
			private string URL_main_address = "http://203.0.113.10/milageapp/";
			private appConstants MILAGE_GLOBALS;
			private int estrela_actual;
			/// <summary>
			/// These five arrays are parallel: index i in each holds one field of the same comment.
			/// </summary>
			private UnityScript.Lang.Array chatDate_array = new UnityScript.Lang.Array();
			private UnityScript.Lang.Array chatMessage_array = new UnityScript.Lang.Array();
			private UnityScript.Lang.Array chatTime_array = new UnityScript.Lang.Array();
			private UnityScript.Lang.Array chatNickname_array = new UnityScript.Lang.Array();
			private UnityScript.Lang.Array rate_array = new UnityScript.Lang.Array();
			public GameObject commentPrefab;
			public GameObject viewComments;
			public GameObject sViewComment_content;
			public ScrollRect SbarComment;
			/// <summary>
			/// Server-side window of comments to request; starts at 1..4 and both ends move by
			/// add_msgs_number per page, e.g. 1..4, then 4..7.
			/// </summary>
			private int msgsFirstNumberToGet = 1;
			private int msgsLastNumberToGet = 4;
			public int add_msgs_number = 3;
			public Button btnOldMsgs;
			public int idWorksheet;
			public void Awake(){
				MILAGE_GLOBALS = GetComponent<appConstants>();
				if (MILAGE_GLOBALS != null)
				URL_main_address = MILAGE_GLOBALS.ServerAddress();
				
			}
			
			public System.Collections.IEnumerator worksheetRate_download(int idWs){
				idWorksheet=idWs;	
				chatMessage_array.Clear();
				chatTime_array.Clear();
				chatDate_array.Clear();
				chatNickname_array.Clear();
				rate_array.Clear();
				// With the initial window and worksheet 5 the query ends in
				// "id_worksheet=5&initial=1&final=4".
				string url = URL_main_address+"show_worksheet_ratings?"+"id_worksheet="+idWorksheet+"&initial="+msgsFirstNumberToGet+"&final="+msgsLastNumberToGet;
				WWW w = new WWW (url);
				yield return w;
				print("worksheetRate_download" + url);
				// On a failed request the method stops before parsing, so data and the shown rows
				// stay as they were.
				if(w.error != null)
				{
					print("worksheetRate_download error: "+ w.error);
					w.Dispose();
					yield break;
				}
				data=SimpleJSON.JSON.Parse(w.text);
				w.Dispose();
				// The arrays were cleared above, so index 0 in them is the first comment of this
				// page.
				showComments();
				yield return 0;
				
			}

			public void onClick_destroyComments()
			{
				destroyComments();
			}
			
			public void destroyComments(){
				btnOldMsgs.gameObject.SetActive(false);
				if(sViewComment_content.transform.childCount != 0){
					// Stops one short of the last child, which showComments keeps as btnOldMsgs
					// via SetAsLastSibling, so the button survives. Destroy is deferred to the end
					// of the frame, so childCount stays the same during the loop.
					for(int i = 0; i < sViewComment_content.transform.childCount-1; i++)
						Destroy(sViewComment_content.transform.GetChild(i).gameObject);		
				}
				// Resets paging so the next download starts from the first comments again.
				msgsFirstNumberToGet = 1;
				msgsLastNumberToGet = 4;
			}
			public void showComments(){
				if(getUserCommentsCount() == 0){
					viewComments.SetActive(false);
				}
				else{
					viewComments.SetActive(true);
					for(int i = 0; i < getUserCommentsCount(); i++){
						chatDate_array.push(getUserCommentsData(i,"date_stamp"));
						chatMessage_array.push(getUserCommentsData(i,"user_comment"));
						chatTime_array.push(getUserCommentsData(i,"time_stamp"));
						chatNickname_array.push(getUserCommentsData(i,"nickname"));
						rate_array.push(getUserCommentsData(i,"rating"));
					}
					int stepValue = 20;
					int localValue = 0;
					// Only the first add_msgs_number comments get a row; the rest only decide
					// whether the more button is shown.
					for(int i=0; i < Math.Min(getUserCommentsCount(), add_msgs_number); i++){
						estrela_actual=0;
						localValue=0;
						GameObject message = GameObject.Instantiate(commentPrefab);
						message.transform.SetParent(sViewComment_content.transform, false);
						message.name = i.ToString();
						(message.transform.GetChild(3).GetComponentInChildren(typeof(Text)) as Text).text = chatDate_array[i]+","+chatTime_array[i];
						(message.transform.GetChild(2).GetComponentInChildren(typeof(Text)) as Text).text = ""+chatNickname_array[i];
						(message.transform.GetChild(1).GetComponentInChildren(typeof(Text)) as Text).text = ""+chatMessage_array[i];
						// Each rating point is worth 20 slider units. A rating of "3" gives 60:
						// j=60 and j=40 set star 0 and star 1 to 20, then j=20 sets star 2 to 20.
						// A rating of 0 leaves every slider untouched, and a missing or
						// non-numeric rating makes int.Parse throw.
						localValue = int.Parse(rate_array[i] as string)*stepValue;
						for(int j=localValue;j>0;j-=20){
							if(j>20){
								message.transform.GetChild(0).GetChild(0).GetChild(estrela_actual).gameObject.GetComponent<Slider>().value = 20;
								estrela_actual++;
							}
							else{
								message.transform.GetChild(0).GetChild(0).GetChild(estrela_actual).gameObject.GetComponent<Slider>().value = j;
								localValue-=20;
							}
						}
					}
					rateStars starscript = new rateStars();
					// Moves the button below the rows just added, so it stays after them.
					btnOldMsgs.transform.SetAsLastSibling();
					
          print("getUserCommentsCount:"+getUserCommentsCount());
          print("msgsLastNumberToGet:"+msgsLastNumberToGet);
          // The button shows only when the server returned more comments than this page displays.
          btnOldMsgs.gameObject.SetActive(getUserCommentsCount()>add_msgs_number);
				}
			}
			public void onClick_btn_msgsGetMore(){
				
				// Advances both ends of the window and downloads again; the new rows are appended
				// below the current ones.
				if (getUserCommentsCount()>add_msgs_number){
					msgsLastNumberToGet +=add_msgs_number;
					msgsFirstNumberToGet +=add_msgs_number;
					StartCoroutine(worksheetRate_download(idWorksheet));
				}
				else{
					btnOldMsgs.gameObject.SetActive(false);
				}
				
				
			}

			/// <summary>
			/// Returns the given field of comment val from data, or an empty string when data is
			/// null or the field converts to a null string.
			/// </summary>
			public string getUserCommentsData(int val, string key){
				if(data!=null){
					string json = data["user_comments"][val][key];
					if (json!=null){
						return json;
					}
					else{
						return string.Empty;
					}
				}
				else
				return string.Empty;
			}
				
			public int getUserCommentsCount(){
				if(data != null){
					int value  = data["user_comments"].Count;
					if(value == null)
					return 0;
					else
					return value;
				}
				else
					return 0;

			}
	}
