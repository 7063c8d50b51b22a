using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.SceneManagement;
using System.IO;
using SimpleJSON;
using Paroxe.PdfRenderer;
using System.Text;
using System.Collections.Generic;

public class play_questions : MonoBehaviour
{

	public Button btnHome;
	public Slider slider_progressBar;
	public GameObject panel_worksheetInfo;
	public Text lbl_year;
	public Text lbl_chapter;
	public Text lbl_theme;
	public Text lbl_level;
	public GameObject panelAssessment;
	public GameObject panelPeerAssessment;
	public InputField inputField_self_points;
	public InputField inputField_peer_points;
	public Text peer_points;
	public Button btnChat;


	// ----------
	//Answer
	[Space(5)]
	[Header ("Answer")]
	public Button btn_camera_show;
	public Button btn_video_show;
	public Button btn_voice_show;
	public Button btn_writeAnswer;
	public Button btn_pdfAnswer;

	// ----------
	//WriteAnswer
	[Header ("Panel WriteAnswer")]
	public GameObject panel_writeAnswer;
	public InputField IF_writeAnswer;
	public Button btn_submitWriteAnswer;

	[Header ("Labels WriteAnswer")]
	public Text labelTitle_writeAnswer;
	public Text labelPlaceHolder_writeAnswer;
	public Text labelButtonSubmit_writeAnswer;

	// ----------
	//UploadAnswer
	[Header ("UploadAnswer"), Space(5)]
	public GameObject panelUploadAnswer;
	public Text lbl_PanelTitle;
	public fileSelector uploadFileSelector;
	public Button btn_submitUpload;
	public GameObject uploadProgressPanel;

	// ----------
	//MultiChoice
	[Header ("MultiChoice"), Space(5)]
	public GameObject panel_mulChoice;
	public GameObject panel_true_false;
	public RawImage img_chosenOption;
	[Space(2)]
	private string answerMultiChoice;
	private Button btn_AnswerMultiChoice;
	public Button btn_submit_points_mulchoice;
	public InputField inputField_points;
	public GameObject panelWarningPoints;


	// ----------
	// Video
	[Header ("Video"), Space(5)]
	public GameObject panel_videoPlayer;
	public GameObject panel_btnVideos;
	public Button btn_conciseVideo;
	public Button btn_detailedVideo;
	public Button btn_viewPDF;


	// ----------
	//Left
	[Header ("Left"), Space(5)]
	public GameObject scrollView_img_left_side;
	public GameObject scrollView_img_Big_side;
	public RawImage img_left_side;
	public RawImage img_left_side_Big;
	public GameObject left_side_Big_panel;
	public PDFViewer leftPDFViewer;
	public RawImage img_Big_side;
	public PDFViewer BigPDFViewer;
	public NavSelector navSelectAnswer;
	public GameObject textResponseScroll;
	public GameObject BigTextResponseScroll;
	public GameObject AudioPlayer;
	public Text textResponse;
	public Text BigTextResponse;


	// ----------
	//Right
	[Space(5)]
	[Header ("Right")]
	public GameObject scrollView_img_right_side;
	public RawImage img_right_side;
	public PDFViewer rightPDFViewer;
	[Space(3)]
	public Button btn_imgShow_instr_ques;
	public Button btn_imgShow_instr_ques_Big;

	// ----------
	//Center
	[Header ("Center"), Space(5)]
	public GameObject scrollView_img_center;
	public RawImage img_center;
	public PDFViewer centerPDFViewer;
	public GameObject panel_linkPDFViewer;
	public PDFViewer linkPDFViewer;


	[Space(3)]
	public Text emptyWS_Msg;

	// ----------
	//Navigation
	[Space(5)]
	[Header ("Navigation")]
	public GameObject panel_navigation;
	public NavSelector navSelectQuestion;
	public NavSelector navSelectAlinea;

	// ----------
	// Confirmation panel
	[Space(5)]
	[Header ("Confirmation panel")]
	public confirmation confirmScript;


	// scene vars.
	private byte[] cacheQuestPDF = null;
	private byte[] cacheInstruPDF = null;
	private byte[] cacheAnswerPDF = null;
	private byte[] cacheLinkPDF = null;

	private Texture2D cacheQuestImg = null;
	private Texture2D cacheInstruImg = null;
	private Texture2D cacheAnswerImg = null;


	ImageManager imageManager;
	PDFManager pdfManager;
	PDFManager textAnswerManager;


	private UploadStatus uploadStatus = UploadStatus.NONE;


	private LoadingEffect loadingEffectScript;
	private int numImagesLoading = 0;


	private appConstants GLOBALS;
	private language LANG_SETTINGS;

	private TeacherData teacherScript;

	private string URL_main_address = "http://203.0.113.10/milageapp/";

	private internetConnection InternetConnectionScript;


	//Variables
	private static JSONNode questionData = null;
	private static JSONNode loginData = null;


	public static bool returnFromCamera;

	[System.NonSerialized]
	public bool isOffline = false;

	public static int maxNumFotos = 0;


	private Texture2D freshFotoTex;
	private List<Texture2D> freshFotosTex;

	private ZoomView leftZoom;
	private ZoomView rightZoom;
	private ZoomView centerZoom;

	private bool is_student;

	public System.Action callBack_setActive_panel_rateStars;


	// --------------------------
	// Global Question/Alinea data variables 
	private static int current_question_index = -1;
	private static int current_alinea_index = -1;



	private static ViewState viewState = ViewState.HIDE;
	private static SubViewState subViewState = SubViewState.NONE;
	private static ConfirmState confirmState = ConfirmState.NONE;

	private static int years_index = -1;


	public static void resetScene() {
		questionData = null;
		loginData = null;

		years_index = -1;

		current_question_index = -1;
		current_alinea_index = -1;

		maxNumFotos = 0;

		viewState = ViewState.HIDE;
		subViewState = SubViewState.NONE;
		confirmState = ConfirmState.NONE;

		returnFromCamera = false;
	}


	// Function for Awake
	public void Awake() {

		// (scene variables reseted only on scene exit)

		// Vars for Scene Control
		GameObject obj = GameObject.FindWithTag("LoadingEffect");
		if (obj != null)
			loadingEffectScript = obj.GetComponent<LoadingEffect>();


		// create teacher data object
		this.teacherScript = this.gameObject.AddComponent<TeacherData> ();
		this.teacherScript.cleanData ();

		GLOBALS = GetComponent<appConstants>();
		if (GLOBALS != null)
			URL_main_address = GLOBALS.ServerAddress();


		if (loginData == null)
			loginData = JSON.Parse (PlayerPrefs.GetString("recebeDados"));
		print ("loginData: " + loginData);

		if (years_index <0)
			years_index = PlayerPrefs.GetInt ("years_dropdownValue");

		maxNumFotos = findMaxFotos ();


		disableGameObjects ();


		if (centerZoom == null)
			centerZoom = scrollView_img_center.GetComponentInChildren<ZoomView>();
		if (leftZoom == null)
			leftZoom = scrollView_img_left_side.GetComponentInChildren<ZoomView>();
		if (rightZoom == null)
			rightZoom = scrollView_img_right_side.GetComponentInChildren<ZoomView>();

	}


	private int findMaxFotos() {
		if (maxNumFotos > 0)
			return maxNumFotos;

		int yearMaxFotos = 1;
		int.TryParse ((string)loginData ["years"] [years_index] ["subject_allow_4_multiple_photos"], out yearMaxFotos);
		int teacherMaxFotos = 1;
		int.TryParse (this.teacherScript.getText ("user_allow_4_multiple_photos"), out teacherMaxFotos);

		print ("yearMaxFotos:" + yearMaxFotos + " teacherMaxFotos:" + teacherMaxFotos);

		int result = (yearMaxFotos > teacherMaxFotos) ? (teacherMaxFotos) : (yearMaxFotos);
		if (result<1)
			result = 1; // default

		print ("maxFotos:" + result);
		return result;
	}



	// Function for Start
	public IEnumerator Start()
	{
		
		if (PlayerPrefs.HasKey ("QuestionsOffline")) {
			isOffline = true;

			print ("isOffline");

			GLOBALS.setOfflineWorksheetId(getIdWorksheet());

			URL_main_address = "";
		}

		InternetConnectionScript = GetComponent<internetConnection>();


		LANG_SETTINGS = GetComponent<language>();

		is_student = PlayerPrefs.GetString ("is_student") == "true";
		int id_group = int.Parse (PlayerPrefs.GetString ("id_group"));
		if (id_group == 0 || !is_student)
		btnChat.gameObject.SetActive (false);
		else
		btnChat.gameObject.SetActive (true);
 
		imageManager = gameObject.AddComponent<ImageManager>();
		pdfManager = gameObject.AddComponent<PDFManager>();
		textAnswerManager = gameObject.AddComponent<PDFManager>();

		int maxImages = 0;
		if (int.TryParse (this.teacherScript.getText ("number_images_cash"), out maxImages)){
			print ("maxImagesCache:" + maxImages);
			imageManager.setMaxImages (maxImages);
			pdfManager.setMaxImages (maxImages);
			textAnswerManager.setMaxImages (maxImages);
		}


		linkPDFViewer.BytesSupplierComponent = this;
		linkPDFViewer.BytesSupplierFunctionName = "getLinkPDFBytes";

		leftPDFViewer.BytesSupplierComponent = this;
		leftPDFViewer.BytesSupplierFunctionName = "getQuestPDFBytes";

		centerPDFViewer.BytesSupplierComponent = this;
		centerPDFViewer.BytesSupplierFunctionName = "getQuestPDFBytes";

		rightPDFViewer.BytesSupplierComponent = this;


		BigPDFViewer.BytesSupplierComponent = this;
		BigPDFViewer.BytesSupplierFunctionName = "getQuestPDFBytes";

		setLabels (); 


		// get worksheet info for top panel
		getWorksheetInfo();
		panel_worksheetInfo.SetActive(true);


		numImagesLoading++;

		if (questionData == null)
			yield return StartCoroutine(get_Questions()); 

		if (questionData == null) {
			//return to menu
			confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("status"));
			confirmScript.showMsg (isOffline? LANG_SETTINGS.getText("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
			});
			numImagesLoading = 0;
			yield break;
		}

		if (getQuestionCount () == 0) {
			viewState = ViewState.EMPTY_WS;
			showHide_alineaState ();
			numImagesLoading = 0;
			yield break;
		}

		fillNavQuestions();

		print("link:"+PlayerPrefs.GetString("worksheet_link_PDF"));

		btn_viewPDF.gameObject.SetActive (PlayerPrefs.GetString ("worksheet_link_PDF") == "true"
			&& teacherScript.getText("pdf_file") == "true");


		//checka se tem foto pendente para ir buscar a questão
		if (CtrlCamera.cameraState != CameraState.NONE)
			uploadImageAnswer ();

		if (PlayerPrefs.GetInt ("Upload Voice") == 1) {
			print ("Check Marked this question.");
			StartCoroutine (submitVoiceAnswer ());
			PlayerPrefs.SetInt ("Upload Voice", 0);
		}

	}
    

	// Function for Update
	public void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            onClick_btn_home();

		zoom_left_or_right ();

		if (loadingEffectScript != null)
			loadingEffectScript.isLoading = numImagesLoading > 0 && !isOffline;
    }



	// touch on screen left or right side
	public void zoom_left_or_right() {

		if (Input.touchCount > 0) {
			if (Input.GetTouch (0).position.x <= (Screen.width / 2)) {
				// touch on the left side
				leftZoom.isEnabled = true;
				leftPDFViewer.isEnabledZoom = true;
				rightZoom.isEnabled = false;
				rightPDFViewer.isEnabledZoom = false;
			} else {
				// touch on the right side
				leftZoom.isEnabled = false;
				leftPDFViewer.isEnabledZoom = false;
				rightZoom.isEnabled = true;
				rightPDFViewer.isEnabledZoom = true;
			}
		}
	}

    
    // no GameObject especificados
    private void disableGameObjects()
    {
        scrollView_img_right_side.SetActive(false);
        scrollView_img_center.SetActive(false);
        scrollView_img_left_side.SetActive(false);

        panel_mulChoice.SetActive(false);
        inputField_points.gameObject.SetActive(false);
        btn_submit_points_mulchoice.gameObject.SetActive(false);
        panel_true_false.SetActive(false);
		img_chosenOption.gameObject.SetActive (false);
        btn_camera_show.gameObject.SetActive(false);
        btn_voice_show.gameObject.SetActive(false);
        btn_video_show.gameObject.SetActive(false);
        btn_writeAnswer.gameObject.SetActive(false);
        panel_writeAnswer.SetActive(false);
		textResponseScroll.gameObject.SetActive (false);
		AudioPlayer.gameObject.SetActive (false);

        leftPDFViewer.gameObject.SetActive(false);
        leftPDFViewer.gameObject.SetActive(false);

        panel_videoPlayer.SetActive(false);
        btn_conciseVideo.gameObject.SetActive(false);
        btn_detailedVideo.gameObject.SetActive(false);
		btn_viewPDF.gameObject.SetActive(false);

        btn_imgShow_instr_ques.gameObject.SetActive(false);

        // panel navigation
        panel_navigation.SetActive(false);

        panelWarningPoints.SetActive (false);


        // remove button 4
        if (getNumberMultipleChoice() == 3)
        {
            Transform btn = panel_mulChoice.gameObject.transform.Find("btnD");
            if (btn != null)
                btn.gameObject.SetActive(false);                
        }
    }


    // set labels for diferent languages
    private void setLabels()
    {
		labelTitle_writeAnswer.text = LANG_SETTINGS.getText ("text_answer");
		labelPlaceHolder_writeAnswer.text = LANG_SETTINGS.getText("write_answer");
        labelButtonSubmit_writeAnswer.text = LANG_SETTINGS.getText ("btn_submit");
		lbl_PanelTitle.text = LANG_SETTINGS.getText ("txt_answer_pdf");
    }


    //Function for Quest
	private IEnumerator get_Questions()
	{
		//Get JSON with question and aliineas
		if (isOffline) {
			questionData = JSON.Parse (PlayerPrefs.GetString ("QuestionsOffline"));
		} else {	
			string url = URL_main_address+"get_questions?idworksheet="+getIdWorksheet ()+"&iduser="+getIdUser ();
			if (isEvalOthers ())
				url = url+"&what_todo="+"PEER_EVALUATION"+ "&id_assignment="+getIdAssignment ();

			print ("url:" + url);
			WWW w = new WWW(url);
			yield return w;

			if (w.error != null || w.text == string.Empty)
			{
				print ("get_Questions erro: " + w.error);
				w.Dispose ();
				w = null;
				yield break;
			}
			questionData = JSON.Parse(w.text);
			w.Dispose ();
			w = null;
		}
		print("getQuestions: " + questionData);
    }


	//Function for getWorksheetInfo
	private void getWorksheetInfo()
	{
		lbl_year.text = PlayerPrefs.GetString("current_year");
		lbl_chapter.text = PlayerPrefs.GetString("current_chapter");
		lbl_theme.text = PlayerPrefs.GetString("current_theme");
		lbl_level.text = PlayerPrefs.GetString("current_worksheet");
    }


    //Function for Show btn_conciseVideo
    public void onClick_btnShowConciseVideo()
    {
        btnShowConciseVideo();
    }
    private void btnShowConciseVideo()
    {
		string url;
		if (isOffline) {
			url  = GLOBALS.loadConciseFile (getAlineaData ("id_alinea"));
		}
		else
			url = URL_main_address + "get_alinea_file?idalinea=" + getAlineaData("id_alinea") + "&whichfile=CONCISE_VIDEO" + "&make_statistics=TRUE&id_user=" + getIdUser();
		panel_videoPlayer.GetComponent<VideoController>().startVideo(url);
    }


    //Function for Show btn_detailedVideo
    public void onClick_btnShowDetailedVideo()
    {
        btnShowDetailedVideo();
    }
    private void btnShowDetailedVideo()
    {
		string url;
		if (isOffline) {
			url = GLOBALS.loadDetailedFile (getAlineaData ("id_alinea"));
		}
		else
			url = URL_main_address + "get_alinea_file?idalinea=" + getAlineaData("id_alinea") + "&whichfile=DETAILED_VIDEO&make_statistics=TRUE&id_user=" + getIdUser();
        panel_videoPlayer.GetComponent<VideoController>().startVideo(url);
    }


	//Function for Show btn_AUDIO 
	public void onClick_btnPlayAudio ()
	{
		btnPlayAudio ();
	}
	private void btnPlayAudio ()
	{
		string url;
		if (isOffline) {
			url = GLOBALS.loadAnswerFile (getAlineaData ("id_alinea"));
		}
		else
			url = URL_main_address + "get_resolution_image?iduser=" + getIdUserAnswer() + "&idalinea=" + getAlineaData("id_alinea") + "&what_todo=" + alineaTypeToString();
		
		StartCoroutine(GetComponent<AudioController>().startAudio(url));
	}


    //Function for Show btn_viewPDF
    public void onClick_viewPDF()
    {
       viewPDF();
    }

	public void showPanelLinkPDFViewer(bool show) {
		panel_linkPDFViewer.SetActive (show);
		linkPDFViewer.gameObject.SetActive (show);
	}

    private void viewPDF()
    {
		string url;
		if (isOffline) {
			url = GLOBALS.loadLinkPDFFile(getIdWorksheet());
		}
		else
			url = URL_main_address+"get_worksheet_pdf_file?id_worksheet="+getIdWorksheet();
		print ("internalPDF_URL:" + url);
		numImagesLoading++;
		pdfManager.getPDF(url, delegate(byte[] pdf) {
			cacheLinkPDF = pdf;
			numImagesLoading--;
			showPanelLinkPDFViewer(true);
		});
    }


    //Function for Show VoiceRecorder
    public void onClick_btn_voice()
	{
		PlayerPrefs.SetString("IdYear", getIdYear ());
		PlayerPrefs.SetString("IdChapter", getIdChapter ());
		PlayerPrefs.SetString("IdTheme", getIdTheme ());
		PlayerPrefs.SetString("IdWorksheet", getIdWorksheet ());
        PlayerPrefs.SetString("IdQuestionData", getQuestionData("id_question"));
        PlayerPrefs.SetString("IdAlinea", getAlineaData("id_alinea"));
		PlayerPrefs.SetString("IdUser", getIdUser ());
		PlayerPrefs.SetString("IdTimestamp", getTimeStamp ());
		PlayerPrefs.SetString("IdWhatToDo", alineaTypeToString());
		PlayerPrefs.SetString("IdWorksheetCompleted", (findWorksheet_isAllCompleted_PreUpload() && (string)getFichaData ("difficulty") != "" + appConstants.WORKSHEET_DIFF_EXAM).ToString ().ToLower ());

		PlayerPrefs.SetString ("IdMultipleChoiceValue", getAnswerMultiChoice());



		SceneManager.LoadScene("VoiceRecorder");
	}


	//Function for Show btn_home
	public void onClick_btn_home()
	{
		if (linkPDFViewer != null && this.panel_linkPDFViewer.activeSelf)
			showPanelLinkPDFViewer (false);
		else {
			// reset labels for state HIDE
			viewState = ViewState.HIDE;
			showHide_alineaState ();
			StartCoroutine(showHide_ImagePanels());

			if (PlayerPrefs.GetString ("prevScene") == "geocaching")
				SceneManager.LoadScene ("geocaching");
			else
				SceneManager.LoadScene ("choose_worksheet");


			resetScene ();
			imageManager.dispose ();
		} 
    }


	// nav Questions
	private void fillNavQuestions(){
		navSelectQuestion.clear ();
		foreach (JSONNode question in questionData["questions"].Childs){
			navSelectQuestion.addItem(question["string_number_of_question_in_worksheet"], GLOBALS.getColorByValue(int.Parse((string)question["difficulty_level"])), delegate(int pos) {
				change_current_question(pos, 0);
			}).setCheck ((string)question ["question_completed"]);
		}
		int questNum = (current_question_index >= 0)? current_question_index : 0;
		current_question_index = -1; //need to clean
		navSelectQuestion.setPos(questNum);
	}


	// nav Alineas
	private void fillNavAlineas(){
		navSelectAlinea.clear ();
		Color color_aux = GLOBALS.getColorByValue(int.Parse(getQuestionData("difficulty_level")));
		string numberAlinea;
		foreach (JSONNode alinea in getAlineasData().Childs) {
			numberAlinea = alinea ["number_alinea"];
			navSelectAlinea.addItem(numberAlinea, color_aux, delegate(int pos) {
				change_current_question(current_question_index, pos);
			}).setCheck ((string)alinea ["already_answered"]);
		}
		navSelectAlinea.gameObject.SetActive (getAlineaCount () > 1);
		int alineaNum = (current_alinea_index >= 0)? current_alinea_index : 0;
		navSelectAlinea.setPos(alineaNum);
	}


	private void change_current_question(int questNum, int alineaNum){

		panel_true_false.SetActive (false);
		panel_mulChoice.SetActive (false);
			
		if (!returnFromCamera)
			current_alinea_index = alineaNum;
		returnFromCamera = false;

		if (questNum != current_question_index) {
			current_question_index = questNum;
			fillNavAlineas ();
		} else {
			current_alinea_index = alineaNum;
			print("change to question:"+(questNum+1)+"/"+getQuestionCount()+" alinea:"+(alineaNum+1)+"/"+getAlineaCount()+" id:"+getAlineaData("id_alinea"));
			navSelectQuestion.setInteractable (false);
			navSelectAlinea.setInteractable (false);
			resetMultiChoiceAnswer ();
			StartCoroutine(showQuestion ());
		}
	}

	public void onValueChange_InputFieldPointsPeer ()
	{
		var tmp = inputField_points.onValueChanged;
		inputField_peer_points.text = getAlineaData ("peer_evaluation");
		inputField_points.onValueChanged = tmp;
	}

	public void onValueChange_InputFieldPointsSelf ()
	{
		var tmp = inputField_points.onValueChanged;
		inputField_self_points.text = getAlineaData ("auto_evaluation");
		inputField_points.onValueChanged = tmp;
	}

	//Function for show question
    private IEnumerator showQuestion()
    {
		
print ("viewState:"+viewState+" sub:"+subViewState);

		panel_true_false.SetActive (false);
		panel_mulChoice.SetActive (false);

		panelPeerAssessment.SetActive (false);
		panelAssessment.SetActive (false);



		if (getQuestionCount () > 0) {
			
			int currentImagesLoading = numImagesLoading;

			getImageQuestion();
			navSelectAnswer.clear ();
			if (isAnswered () || isEvalOthers ()) {
				getImageIntruction();
				getAnswer();
			}

			while (numImagesLoading > currentImagesLoading)
				yield return typeof(WaitForEndOfFrame);
			numImagesLoading = 0;
			panel_worksheetInfo.SetActive (false);

			if (isAnswered () && !isEvalOthers ()) {
				print ("MOSTRA auto-avaliação e avaliação do par");

				panelAssessment.SetActive (true);
				inputField_self_points.text = getAlineaData ("auto_evaluation");


				print ("AGORA: id_user_evaluator="+ getAlineaData ("id_user_evaluator"));
				print ("AGORA: id_user_evaluator="+ getAlineaData ("id_user_evaluator"));

				print ("AGORA: isMulChoice=");
				print (isMulChoice());

				int id_user_evaluator = 0;
				if (getAlineaData ("id_user_evaluator") == string.Empty)
					id_user_evaluator = 0;
				else
					id_user_evaluator = int.Parse (getAlineaData ("id_user_evaluator"));
				if (id_user_evaluator != 0 && !isMulChoice () && !isTrueFalse ()) {
					
					
					panelPeerAssessment.SetActive (true);
					inputField_peer_points.text = getAlineaData ("peer_evaluation");

					//peer evaluation second stage
					if (getAlineaData ("peer_evaluated") == "true") {
						inputField_peer_points.image.color = Color.white;
						this.peer_points.color = Color.black;
					} else {
						inputField_peer_points.image.color = Color.red; 
						this.peer_points.color = Color.white;
					}
				} else
					panelPeerAssessment.SetActive (false);


			} 
		}

		// set vstate and sub vstate
		resetViewStates ();

		if (CtrlCamera.cameraState != CameraState.NONE)
		viewState = ViewState.HIDE;

		showHide_alineaState ();
		StartCoroutine(showHide_ImagePanels());


		initProgressBar ();

		// refresh interact Nav slide
		navSelectQuestion.setInteractable (true);
		navSelectQuestion.scrollSnapToSelected ();
		navSelectAlinea.setInteractable (true);
		navSelectAlinea.scrollSnapToSelected ();

    }



	//reset subViewState & viewState
	private void resetViewStates()
    {
		subViewState = SubViewState.NONE;
		confirmState = ConfirmState.NONE;

		if (getQuestionCount () == 0 || getAlineaCount () == 0)
			viewState = ViewState.EMPTY_WS;
		else if (getAlineaData ("alineaType") == "tutorial") {
			viewState = ViewState.TUTORIAL;
		} else if (isMulChoice () || isTrueFalse ()) {
			// mul-choice question
			viewState = ViewState.ESCOLHA_MULTIPLA;
			subViewState = (isAnswered () ? SubViewState.RESPONDIDO : SubViewState.RESOLVER);

		} else {
			// open-question

			if (getAlineaData ("what_type_open_answer")  == "WRITE")
				viewState = ViewState.PERGUNTA_TEXTUAL;
			else if (getAlineaData ("what_type_open_answer")  == "UPLOAD_FILE")
				viewState = ViewState.PERGUNTA_UPLOADFILE;
			else if (getAlineaData ("what_type_open_answer")  == "TAKE_PHOTO")
				viewState = ViewState.PERGUNTA_ABERTA;
			else if (getAlineaData ("what_type_open_answer")  == "RECORD_SOUND")
					viewState = ViewState.PERGUNTA_ORAL;
				else
					viewState = ViewState.PERGUNTA_VIDEO;

			
			subViewState = SubViewState.RESOLVER;
			if (isEvalOthers () && !isAnswered () && int.Parse (getAlineaData ("number_points")) != 0 && getAlineaData ("exist_instrunctions") == "true")
				subViewState = SubViewState.AVALIAR;
			else if (isAnswered ())
				subViewState = SubViewState.RESPONDIDO;
		}
    }


    // Show/Hide panels
    //Function for showHide_alineaState
    private void showHide_alineaState()
    {
		print ("onShowHide_AlineaState, viewS:" + viewState + " subViewS:" + subViewState + " confirmS:" + confirmState);

		panel_worksheetInfo.SetActive (false);

		emptyWS_Msg.gameObject.SetActive (viewState == ViewState.EMPTY_WS);

		panel_btnVideos.SetActive(viewState == ViewState.TUTORIAL 
			|| subViewState == SubViewState.RESPONDIDO || subViewState == SubViewState.AVALIAR);
        btn_conciseVideo.gameObject.SetActive(getAlineaData("exist_concise_video") == "true");
        btn_detailedVideo.gameObject.SetActive(getAlineaData("exist_detailed_video") == "true");


		panel_true_false.SetActive (viewState == ViewState.ESCOLHA_MULTIPLA 
			&& subViewState == SubViewState.RESOLVER
			&& isTrueFalse ()
			&& confirmState != ConfirmState.RATE_STARS);
		panel_mulChoice.SetActive (viewState == ViewState.ESCOLHA_MULTIPLA
			&& subViewState == SubViewState.RESOLVER
			&& isMulChoice ()
			&& confirmState != ConfirmState.RATE_STARS);


        btn_camera_show.gameObject.SetActive(viewState == ViewState.PERGUNTA_ABERTA 
			&& subViewState == SubViewState.RESOLVER);
        btn_voice_show.gameObject.SetActive(viewState == ViewState.PERGUNTA_ORAL 
			&& subViewState == SubViewState.RESOLVER);
        btn_video_show.gameObject.SetActive(viewState == ViewState.PERGUNTA_VIDEO 
			&& subViewState == SubViewState.RESOLVER);
		btn_writeAnswer.gameObject.SetActive (viewState == ViewState.PERGUNTA_TEXTUAL
			&& subViewState == SubViewState.RESOLVER);


		panel_writeAnswer.SetActive (viewState == ViewState.PERGUNTA_TEXTUAL
			&& confirmState == ConfirmState.CONFIRM_TEXTUAL);

		btn_pdfAnswer.gameObject.SetActive (viewState == ViewState.PERGUNTA_UPLOADFILE 
			&& subViewState == SubViewState.RESOLVER);
		panelUploadAnswer.SetActive (viewState == ViewState.PERGUNTA_UPLOADFILE 
			&& confirmState == ConfirmState.CONFIRM_UPLOADFILE);

        // button show/hide img_side_instructios
		btn_imgShow_instr_ques.gameObject.SetActive 
			( (viewState == ViewState.PERGUNTA_ABERTA
				|| viewState == ViewState.PERGUNTA_TEXTUAL
				|| viewState == ViewState.PERGUNTA_UPLOADFILE
				|| viewState == ViewState.PERGUNTA_ORAL
				|| viewState == ViewState.PERGUNTA_VIDEO)
				&& (subViewState == SubViewState.RESPONDIDO || subViewState == SubViewState.AVALIAR)
				&& getAlineaData ("exist_instrunctions") == "true"
			&& confirmState != ConfirmState.RATE_STARS);
        

        // navigation panel
        panel_navigation.SetActive(confirmState == ConfirmState.NONE 
			&& viewState != ViewState.EMPTY_WS && viewState != ViewState.HIDE);
        
        // --------------------------
        // Confirm Panel
        // btn-home
        btnHome.gameObject.SetActive(confirmState == ConfirmState.NONE 
			|| confirmState == ConfirmState.CONFIRMA_ESCOLHA);


		//input points self eval; submit points (True/False, MultChoice); show chosen answer 
		inputField_points.gameObject.SetActive (subViewState == SubViewState.AVALIAR
			|| confirmState == ConfirmState.AUTO_AVALIA);
		btn_submit_points_mulchoice.gameObject.SetActive (subViewState == SubViewState.AVALIAR
			|| confirmState == ConfirmState.AUTO_AVALIA
			|| confirmState == ConfirmState.CONFIRMA_ESCOLHA);
		img_chosenOption.gameObject.SetActive (viewState == ViewState.ESCOLHA_MULTIPLA 
			&& subViewState == SubViewState.RESPONDIDO);


		if (viewState == ViewState.ESCOLHA_MULTIPLA && subViewState == SubViewState.RESPONDIDO)
			this.setImg_chosenOption (answerMultiChoice);



    }



    // change img vars
    //Function for  showHide_Img
    private IEnumerator showHide_ImagePanels()
    {
		print ("viewState:"+viewState+" sub:"+ subViewState + " conf:" + confirmState);

		// all hided by defeault
		scrollView_img_center.gameObject.SetActive(false);
		centerPDFViewer.gameObject.SetActive (false);
		centerPDFViewer.transform.parent.gameObject.SetActive (false);


		AudioPlayer.gameObject.SetActive (false);


		scrollView_img_left_side.gameObject.SetActive(false);
		navSelectAnswer.gameObject.SetActive (false);
		leftPDFViewer.gameObject.SetActive (false);
		leftPDFViewer.transform.parent.gameObject.SetActive (false);

		BigPDFViewer.gameObject.SetActive (false);
		textResponseScroll.gameObject.SetActive (false);

		scrollView_img_right_side.gameObject.SetActive(false);
		rightPDFViewer.gameObject.SetActive(false);
		rightPDFViewer.transform.parent.gameObject.SetActive (false);


		// Non-visible states: hide + empty ws
		if (viewState == ViewState.EMPTY_WS || viewState == ViewState.HIDE)
			yield break;
		
		// center image
		if(viewState == ViewState.TUTORIAL || subViewState == SubViewState.RESOLVER) {
			if (getQuestionData ("question_file_type").ToLowerInvariant () == "pdf") {
				centerPDFViewer.gameObject.SetActive (true);
				centerPDFViewer.transform.parent.gameObject.SetActive (true);
			} else {
				img_center.texture = cacheQuestImg;
				scrollView_img_center.gameObject.SetActive(true);
			}
			
		} else {
			
			// left-side image
			if (viewState == ViewState.PERGUNTA_ABERTA) {
				if (subViewState == SubViewState.RESPONDIDO || subViewState == SubViewState.AVALIAR){

					img_left_side.texture = cacheAnswerImg;
					img_left_side_Big.texture = cacheAnswerImg;
					
					scrollView_img_left_side.gameObject.SetActive (true);
					navSelectAnswer.gameObject.SetActive (
						int.Parse(getAlineaData("number_images_resolution")) > 1);
				}
				

				
			} else if (viewState == ViewState.PERGUNTA_TEXTUAL) {
				if (subViewState == SubViewState.RESPONDIDO || subViewState == SubViewState.AVALIAR)
				{
					textResponseScroll.gameObject.SetActive (true);

				}

			}
			else if (viewState == ViewState.PERGUNTA_UPLOADFILE) {
				if (subViewState == SubViewState.RESPONDIDO || subViewState == SubViewState.AVALIAR) {

					leftPDFViewer.BytesSupplierFunctionName = "getAnswerPDFBytes";
					leftPDFViewer.gameObject.SetActive (true);
					leftPDFViewer.transform.parent.gameObject.SetActive (true);
				}
			}

			else if (viewState == ViewState.PERGUNTA_ORAL) {
				if (subViewState == SubViewState.RESPONDIDO || subViewState == SubViewState.AVALIAR) {
					AudioPlayer.gameObject.SetActive (true);
					btnPlayAudio ();
				}
			}

			// left-side else question
			else {
				if (getQuestionData ("question_file_type").ToLowerInvariant () == "pdf") {
					leftPDFViewer.BytesSupplierFunctionName = "getQuestPDFBytes";
					leftPDFViewer.gameObject.SetActive (true);
					leftPDFViewer.transform.parent.gameObject.SetActive (true);
				} else {
					img_left_side.texture = cacheQuestImg;				
					scrollView_img_left_side.gameObject.SetActive (true);
				}
			}


			// instructions in right-side
			reset_toggle_instruction_question ();
		}
		resetZoom ();

		yield return new WaitForEndOfFrame ();
		resetZoom ();

	}




	// Panels for Widescreen
	public void ShrinkPDF ()
	{
		print ("Shrink");
		BigPDFViewer.gameObject.SetActive (false);
		BigPDFViewer.transform.parent.gameObject.SetActive (false);
		BigPDFViewer.transform.parent.transform.parent.gameObject.SetActive (false);
		if (rightPDFViewer.gameObject.activeSelf)
			rightPDFViewer.ReloadDocument (0);
		if (leftPDFViewer.gameObject.activeSelf)
			leftPDFViewer.ReloadDocument (0);
	}

	public void ExpandPDF ()
	{
		print ("Expand");
		BigPDFViewer.BytesSupplierFunctionName = "getAnswerPDFBytes";
		BigPDFViewer.gameObject.SetActive (true);
		BigPDFViewer.transform.parent.gameObject.SetActive (true);
		BigPDFViewer.transform.parent.transform.parent.gameObject.SetActive (true);
	}

	public void ExpandCenterPDF ()
	{
		print ("Expand");
		BigPDFViewer.BytesSupplierFunctionName = "getQuestPDFBytes";
		BigPDFViewer.gameObject.SetActive (true);
		BigPDFViewer.transform.parent.gameObject.SetActive (true);
		BigPDFViewer.transform.parent.transform.parent.gameObject.SetActive (true);
	}

	public void ExpandPDFInstructions ()
	{
		if (isShowInstrucoes)
			BigPDFViewer.BytesSupplierFunctionName = "getQuestPDFBytes";
		else
			BigPDFViewer.BytesSupplierFunctionName = "getInstruPDFBytes";
		
		BigPDFViewer.gameObject.SetActive (true);
		BigPDFViewer.transform.parent.gameObject.SetActive (true);
		BigPDFViewer.transform.parent.transform.parent.gameObject.SetActive (true);
	}


	private void resetZoom() {

		centerZoom.resetZoom ();
		adjustRatio (img_center);

		leftZoom.resetZoom ();
		adjustRatio (img_left_side);

		rightZoom.resetZoom ();
		adjustRatio (img_right_side);
	}
	// --------------------------
	// Answer responese - Images
    public void onClick_btn_showCamera()
	{
		print ("Android camera");
		this.loadSceneCameraAndroid();
	}


	// open the camera scene, asking for the camera permission when needed
	private void loadSceneCameraAndroid()
	{
		if (UniAndroidPermission.IsPermitted (AndroidPermission.CAMERA))
			SceneManager.LoadScene("camera");
		else
			UniAndroidPermission.RequestPremission ( AndroidPermission.CAMERA,
				delegate() { SceneManager.LoadScene("camera"); }, 
				delegate() {
					confirmScript.setLabelConfirm("OK");
					confirmScript.showMsg (LANG_SETTINGS.getText ("txt_camera_permissions"), confirmScript.closePanel);
				});
	}


	private IEnumerator confirmFotoAnswer()
	{
		numImagesLoading++;
		setAlineaData ("number_images_resolution", "" + 1);
		yield return StartCoroutine(uploadAnswer());
		numImagesLoading--;

		if (uploadStatus != UploadStatus.SUCCESS)
		{
			confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("btn_try_again"));
			confirmScript.setLabelCancel (LANG_SETTINGS.getText ("btn_cancel"));
			confirmScript.showMsg(isOffline?LANG_SETTINGS.getText("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
				this.uploadImageAnswer();
			},
			delegate {
				confirmScript.closePanel();
				CtrlCamera.cameraState = CameraState.NONE;
				StartCoroutine(showQuestion());		
			} );
			yield break;
		}

		print ("confirmFotoSuccess");

		// Avança para ConfirmState.AUTO_AVALIA (sem perguntas multiple) ou
		// Avança para SubViewState.RESPONDIDO (calcula novos dados de show e chama showQuest) -- AlineaHasAnswered = TRUE
		setQuestionDataAnswered ();
		freshFotoTex = null;
		CtrlCamera.cameraState = CameraState.NONE;
		CtrlCamera.freshFotoTex = null;

		resetViewStates ();
		subViewState = SubViewState.RESPONDIDO;

		if (int.Parse(getAlineaData("number_points")) > 0)
		{
			confirmState = ConfirmState.AUTO_AVALIA;
			getImageIntruction ();
			getAnswer ();
			while (numImagesLoading > 0)
				yield return typeof(WaitForEndOfFrame);
			
			StartCoroutine(showHide_ImagePanels());
			showHide_alineaState ();
		} else
			StartCoroutine (showQuestion ());
	}


	private IEnumerator confirmMultiFotoAnswer()
	{
		numImagesLoading++;

		setAlineaData ("number_images_resolution", "" + freshFotosTex.Count);

		yield return StartCoroutine(uploadMultiAnswer());
		numImagesLoading--;
		
		print ("uploadStatus:" + uploadStatus);

		if (uploadStatus != UploadStatus.SUCCESS)
		{
			confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("btn_try_again"));
			confirmScript.setLabelCancel (LANG_SETTINGS.getText ("btn_cancel"));
			confirmScript.showMsg(isOffline?LANG_SETTINGS.getText("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
				this.uploadImageAnswer();
			},
			delegate {
				confirmScript.closePanel();
				CtrlCamera.cameraState = CameraState.NONE;
				StartCoroutine(showQuestion());
			} );
			yield break;
		}


		// Avança para ConfirmState.AUTO_AVALIA (sem perguntas multiple) ou
		// Avança para SubViewState.RESPONDIDO (calcula novos dados de show e chama showQuest) -- AlineaHasAnswered = TRUE
		setQuestionDataAnswered ();
		freshFotosTex = null;
		CtrlCamera.cameraState = CameraState.NONE;
		CtrlCamera.freshFotosTex = null;

		resetViewStates ();
		subViewState = SubViewState.RESPONDIDO;

		if (int.Parse (getAlineaData ("number_points")) > 0)
		{
			confirmState = ConfirmState.AUTO_AVALIA;
			getImageIntruction ();
			getAnswer ();
			while (numImagesLoading > 0)
				yield return typeof(WaitForEndOfFrame);

			StartCoroutine(showHide_ImagePanels());
			showHide_alineaState ();
		} else
			StartCoroutine (showQuestion ());
	}

	public void onClick_openWriteAnswer (){
		confirmState = ConfirmState.CONFIRM_TEXTUAL;
		showHide_alineaState ();
		btn_submitWriteAnswer.gameObject.SetActive (true);
	}

	public void onClick_closeWriteAnswer (){
		confirmState = ConfirmState.NONE;
		showHide_alineaState ();
	}

	public void onClick_submitWriteAnswer (){
		StartCoroutine (submitWriteAnswer ());
		btn_submitWriteAnswer.gameObject.SetActive (false);
	}

	private IEnumerator submitWriteAnswer (){
		numImagesLoading++;
		yield return StartCoroutine(uploadAnswer (IF_writeAnswer.text));
		numImagesLoading--;

		if (uploadStatus != UploadStatus.SUCCESS)
		{
			confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("status"));

			confirmScript.showMsg(isOffline?LANG_SETTINGS.getText("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
				btn_submitWriteAnswer.gameObject.SetActive(true);
			} 
			);
			yield break;
		}
		
		
		setQuestionDataAnswered ();

		// Avança para ConfirmState.AUTO_AVALIA (sem perguntas multiple) ou
		// Avança para SubViewState.RESPONDIDO (calcula novos dados de show e chama showQuest) -- AlineaHasAnswered = TRUE
		subViewState = SubViewState.RESPONDIDO;
		if (int.Parse(getAlineaData("number_points")) > 0)
			confirmState = ConfirmState.AUTO_AVALIA;
		
		if (confirmState == ConfirmState.AUTO_AVALIA)
		{
			getImageIntruction ();
			getAnswer ();
			while (numImagesLoading > 0)
				yield return typeof(WaitForEndOfFrame);
			
			StartCoroutine(showHide_ImagePanels());
			showHide_alineaState ();
		} else
			StartCoroutine (showQuestion ());
		
	}

	private IEnumerator submitVoiceAnswer (){
		numImagesLoading++;
		numImagesLoading--;
		print ("PASSEI O UPLOADSTATUS");


		setQuestionDataAnswered ();

		// Avança para ConfirmState.AUTO_AVALIA (sem perguntas multiple) ou
		// Avança para SubViewState.RESPONDIDO (calcula novos dados de show e chama showQuest) -- AlineaHasAnswered = TRUE
		subViewState = SubViewState.RESPONDIDO;
		print ("IMPRIME AI O SUBVIEWSTATE SFFFF : " + subViewState);
		if (int.Parse(getAlineaData("number_points")) > 0)
		{
			confirmState = ConfirmState.AUTO_AVALIA;
			getImageIntruction ();
			getAnswer ();
			while (numImagesLoading > 0)
				yield return typeof(WaitForEndOfFrame);

			StartCoroutine(showHide_ImagePanels());
			showHide_alineaState ();
		} else
			StartCoroutine (showQuestion ());

	}

	// --------------------------
	// Answer responese - UploadPDFs
	public void onClick_closeUploadAnswer (){
		confirmState = ConfirmState.NONE;
		showHide_alineaState ();
	}

	public void onClick_openUploadAnswer (){
		#if UNITY_ANDROID
		confirmScript.setLabelConfirm ("OK");
		confirmScript.showMsg (LANG_SETTINGS.getText ("txt_desktop_only"), null);
		#endif

		#if !UNITY_ANDROID
		panelUploadAnswer.SetActive (true);
		confirmState = ConfirmState.CONFIRM_UPLOADFILE;
		showHide_alineaState ();
		#endif
	}

	public void onClick_SubmitUploadAnswer (){
		StartCoroutine (submitUploadAnswer ());
	}

	private IEnumerator submitUploadAnswer(){
		byte[] pdf = uploadFileSelector.getData ();
		if (pdf.Length != 0) {
			btn_submitUpload.gameObject.SetActive (false);
			numImagesLoading++;
			yield return StartCoroutine (uploadAnswer (pdf));
			numImagesLoading--;
			if (uploadStatus != UploadStatus.SUCCESS)
			{
				confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("status"));
				confirmScript.showMsg(isOffline?LANG_SETTINGS.getText("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
					btn_submitUpload.gameObject.SetActive(true);
				} );
				yield break;
			}
			setQuestionDataAnswered ();

			// Avança para ConfirmState.AUTO_AVALIA (sem perguntas multiple) ou
			// Avança para SubViewState.RESPONDIDO (calcula novos dados de show e chama showQuest) -- AlineaHasAnswered = TRUE
			subViewState = SubViewState.RESPONDIDO;
			if (int.Parse (getAlineaData ("number_points")) > 0)
				confirmState = ConfirmState.AUTO_AVALIA;
			
			if (confirmState == ConfirmState.AUTO_AVALIA) {
				getImageIntruction ();
				getAnswer ();
				while (numImagesLoading > 0)
					yield return typeof(WaitForEndOfFrame);

				StartCoroutine(showHide_ImagePanels());
				showHide_alineaState ();
			} else
				StartCoroutine (showQuestion ());

		} 
	}


	// --------------------------
	// Multiple choice answer responese

	//Function for onClick_btn_mulChoiceOp
	private void resetMultiChoiceAnswer() {
		
		answerMultiChoice = string.Empty;

		if (btn_AnswerMultiChoice != null) {
			Color color = Color.white;
			ColorBlock cb = btn_AnswerMultiChoice.colors;
			cb.normalColor = color;
			btn_AnswerMultiChoice.colors = cb;

			btn_AnswerMultiChoice = null;
		}
	}

	public void onClick_btn_mulChoiceOp(Button btn)
	{
		answerMultiChoice = btn.name.Substring(btn.name.Length - 1);
		print ("answer:" + answerMultiChoice);

		if (btn_AnswerMultiChoice != null) {
			Color color = Color.white;
			ColorBlock cb = btn_AnswerMultiChoice.colors;
			cb.normalColor = color;
			btn_AnswerMultiChoice.colors = cb;
		}

		btn_AnswerMultiChoice = btn;
		Color color_aux = Color.green;
		ColorBlock cb_aux = btn.colors;
		cb_aux.normalColor = color_aux;
		btn.colors = cb_aux;

		confirmState = ConfirmState.CONFIRMA_ESCOLHA;
		showHide_alineaState();
	}


	// Funcão para mostrar qual resposta foi escolhida ao princípio
	private void setImg_chosenOption (string choice){
		print ("showMultiChoiceAnswer:"+choice+ " option_correct_answer:"+getAlineaData ("option_correct_answer"));
		if (choice == getAlineaData ("option_correct_answer"))
			img_chosenOption.GetComponent<RawImage>().color = Color.green;
		else
			img_chosenOption.GetComponent<RawImage>().color = Color.red;


		if (isTrueFalse ())
			((Text)img_chosenOption.GetComponentInChildren(typeof(Text))).text  = 
				(choice == "V") ? LANG_SETTINGS.txt_true : LANG_SETTINGS.txt_false;
		else
			((Text)img_chosenOption.GetComponentInChildren(typeof(Text))).text  = choice;

	}
		

	//Function for btn peer points
	public void onValueChanged_inputFieldPoints(string newVal)
	{
		if (inputField_points.text == string.Empty)
			return;
		
		var tmp = inputField_points.onValueChanged;
		inputField_points.onValueChanged = new InputField.OnChangeEvent();
		int oldValue = int.Parse(getAlineaData ("number_points"));
		int newValue = newVal.StartsWith("-") ? 0 : int.Parse(newVal);
		if (newVal.StartsWith("-"))
			inputField_points.text = string.Empty;
		else if (newValue > oldValue)
			inputField_points.text = "" + oldValue;
		inputField_points.onValueChanged = tmp;
	}


	// btn Submit Points (True/False, MultChoice)
	public void onClick_btn_submitPoints()
	{
		StartCoroutine(submitPoints());
	}

	//Function for btn_submitPointsMultipleAnswer
	private IEnumerator submitPoints()
	{
		btn_submit_points_mulchoice.gameObject.SetActive(false);
		// upload answer + points
		if (isMulChoice () || isTrueFalse ()) {
			yield return StartCoroutine (uploadAnswer ());
			if (uploadStatus != UploadStatus.SUCCESS) {
				confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("status"));
				confirmScript.showMsg (isOffline ? LANG_SETTINGS.getText ("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
					btn_submit_points_mulchoice.gameObject.SetActive (true);
				});
				yield break;
			}

			setQuestionDataAnswered ();
			yield return StartCoroutine (btn_submit_evaluationPoints (getIdUserAnswer (), getPoints ()));
			if (uploadStatus != UploadStatus.SUCCESS) {
				confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("status"));
				confirmScript.showMsg (isOffline ? LANG_SETTINGS.getText ("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
					btn_submit_points_mulchoice.gameObject.SetActive (true);
				});
				yield break;
			}

			if (!openRateWorksheet ())
				StartCoroutine (showQuestion ()); //next alinea/question
			yield break;
		}

		// upload only points (manual evaluation)
		if (inputField_points.text == string.Empty)
			panelWarningPoints.gameObject.SetActive (true);
		else
			StartCoroutine (uploadPoints ());
	}



	public void onClick_btn_confirmPoints(){
		panelWarningPoints.gameObject.SetActive (false);
		StartCoroutine(uploadPoints ());
	}

	public void onClick_btn_cancelPoints(){
		panelWarningPoints.SetActive(false);
		btn_submit_points_mulchoice.gameObject.SetActive(true);
	}



	// Function for btn_submitPoints
	private IEnumerator uploadPoints()
	{
		
		yield return StartCoroutine(btn_submit_evaluationPoints(getIdUserAnswer(), getPoints()));
		
		print ("uploadStatus:" + uploadStatus);
		
		
		if (uploadStatus != UploadStatus.SUCCESS)
		{
			confirmScript.setLabelConfirm (LANG_SETTINGS.getText ("status"));
			confirmScript.setLabelCancel (LANG_SETTINGS.getText ("btn_cancel"));
			confirmScript.showMsg(isOffline?LANG_SETTINGS.getText("txt_no_space") : LANG_SETTINGS.getText ("txt_confirm_internet"), delegate {
				btn_submit_points_mulchoice.gameObject.SetActive(true);
			},
				delegate {
				confirmScript.closePanel();
				StartCoroutine(showQuestion());
			});
			yield break;
		}

		
		inputField_points.text = string.Empty;
		if (isEvalOthers ())
			setQuestionDataAnswered ();// store that question has been answered
		if (!openRateWorksheet ())
			StartCoroutine (showQuestion ());
		
	}


	//enter rate_worksheet panel? -> after deciding points
	public bool openRateWorksheet() {
		if (!isEvalOthers () && findWorksheet_isAllCompleted ()) {
			if (int.Parse (getQuestionData ("difficulty_level")) == appConstants.WORKSHEET_DIFF_GEOCACHING || 
				bool.Parse ((string)loginData ["years"] [years_index] ["subject_vote_4_favorites"]) 
				&& int.Parse (getQuestionData ("difficulty_level")) != appConstants.WORKSHEET_DIFF_REPEAT) {
				if (callBack_setActive_panel_rateStars != null) {
					confirmState = ConfirmState.RATE_STARS;
					showHide_alineaState ();

					callBack_setActive_panel_rateStars ();
					return true;
				}
			}
		}
		return false;
	}



	//Function for show questions after submit points
	public void clearConfirmState()
	{
		confirmState = ConfirmState.NONE;
		StartCoroutine(showQuestion());
	}



	// save point rating info if worksheet offline, 
	// so that it can be submitted offline with correct points and worksheet_id
	public void saveRatingOffline(string urlArgs){
		SimpleJSON.JSONNode wsData = getWorksheetOfflineNode (getIdWorksheet ());
		wsData ["ratingUrlArgs"] = urlArgs;
		saveOfflineNode ();
	}












	// --------------------------
	// --
	// -- JSON funcs
	// --
	// --------------------------




	// --------------------------
	// Questions
    //Function for get JSON type string value
    private string getQuestionData(string key)
    {
        if (questionData != null) {
            JSONNode node = questionData["questions"][current_question_index][key];
            return (node == null) ? string.Empty : (string)node;
        }
        return string.Empty;
    }

    //Function for get JSON type string value
	private string getQuestionData(int val, string key)
	{
		if (questionData != null) {
			JSONNode node = questionData["questions"][val][key];
			return (node == null) ? string.Empty : (string)node;
		}
		return string.Empty;
	}

    //Function for get JSON questions size
    private int getQuestionCount()
    {
		if (questionData != null){
			return questionData ["questions"].Count;
		}
		return 0;
    }

	//Function for set JSON type string value
	private void setQuestionData(string key, string val)
	{
		print ("setQuestionData key:"+key+" val:"+val);
		questionData["questions"][current_question_index][key] = val;
	}



	// --------------------------
	// Aliineas

	//Function for get JSON type string value
	private JSONNode getAlineasData()
	{
		if (questionData != null)
			return questionData ["questions"] [current_question_index] ["alineas"];
		return null;
	}

	//Function for get JSON type string value
	private string getAlineaData(string key)
	{
		if (questionData != null) {
			JSONNode node = questionData["questions"][current_question_index]["alineas"][current_alinea_index][key];
			return (node == null) ? string.Empty : (string)node;
		}
		return string.Empty;
	}

	//Function for get JSON type string value
	private string getAlineaData(int val, string key)
	{
		if (questionData != null) {
			JSONNode node = questionData["questions"][current_question_index]["alineas"][val][key];
			return (node == null) ? string.Empty : (string)node;
		}
		return string.Empty;
	}

	//Function for get JSON questions size
	private int getAlineaCount()
	{
		if (questionData != null){
			return questionData ["questions"][current_question_index]["alineas"].Count;
		}
		return 0;
	}

	//Function for set JSON type string value
	private void setAlineaData(string key, string val)
	{
		print ("setAlineaData key:"+key+" val:"+val);
		questionData["questions"][current_question_index]["alineas"][current_alinea_index][key] = val;
	}




	// --------------------------
	// Ficha

	//Function for get JSON type string value
	private object getFichaData(string key)
	{
		if (questionData != null) {
			JSONNode node = questionData [key];
			return (node == null) ? string.Empty : (string)node;	
		}
		return string.Empty;
	}

	//Function for set JSON type string value
	private void setFichaData(string key, string val)
	{
		print ("setFichaData key:"+key+" val:"+val);
		questionData [key] = val;
	}




	// --------------------------
	// Preferences


	//Function for get i_parameter_number_options_multiple_choice
	private int getNumberMultipleChoice()
	{
		return int.Parse ((string)loginData ["years"] [years_index] ["number_options_multiple_choice"]);
	}

	//Function for get subjectURL
	private string getSubjectsURL()
	{
		return loginData["years"][years_index]["http"].ToString();
	}

	//Function for get i_int_id_year
	private string getIdYear()
	{
		return PlayerPrefs.GetString ("id_year_vista1_5");
	}

	//Function for get i_int_id_chapter
	private string getIdChapter()
	{
		return PlayerPrefs.GetString ("id_chapter_vista1_5");
	}

	//Function for get i_int_id_theme
	private string getIdTheme()
	{
		return PlayerPrefs.GetString ("id_theme_vista1_5");
	}

	//Function for get i_int_id_worksheet
	private string getIdWorksheet()
	{
		return PlayerPrefs.GetString ("current_id_worksheet");
	}

	//Function for get i_int_id_user
	private string getIdUser()
	{
		return PlayerPrefs.GetString ("current_id_user");
	}

	private bool isEvalOthers(){
		bool val = false;
		bool.TryParse (PlayerPrefs.GetString ("avaliarOutros"), out val);
		return val;
	}

	private string getIdAssignment(){
		return PlayerPrefs.GetString ("current_id_assignment");
	}

	// check if evaluating other users answer
	private string getIdUserAnswer()
	{
		return (isEvalOthers ()) ? getFichaData ("id_user_answer") as string : getIdUser();
	}

	//check wich type of multiple choice question
	private bool isMulChoice()
	{
		bool val = false;
		bool.TryParse (getAlineaData ("is_multiple_question"), out val);
		return val;
	}

	private bool isTrueFalse()
	{
		bool val = false;
		bool.TryParse (getAlineaData ("is_true_false"), out val);
		return val;
	}

	//Function for check if alinea has answer
	private bool isAnswered()
	{
		bool val = false;
		bool.TryParse (getAlineaData ("already_answered"), out val);
		return val;
	}

	//Function get multile choise points 
	private string getAnswerMultiChoice(){
		return (answerMultiChoice != null) ? answerMultiChoice : string.Empty;
	}

	// get points -> multiple choice or input points
	private int getPoints ()
	{
		int points_multple_choice = (answerMultiChoice == getAlineaData("option_correct_answer")) ? int.Parse(getAlineaData("number_points")) : 0;
		int points_input_field = (inputField_points.text != string.Empty) ? int.Parse (inputField_points.text) : 0;
		return (isMulChoice()|| isTrueFalse()) ? points_multple_choice : points_input_field;
	}



	// utils

	// type of aliena -> SERVER enum requirements 
	private string alineaTypeToString()
	{
		return (isMulChoice() || isTrueFalse()) ? "MULTIPLECHOICE" : "OPENANSWER";
	}


	// generate TimeStamp
	private string getTimeStamp()
	{
		System.DateTime thisDate = System.DateTime.Now;
		return string.Format("{0:D2}/{1:D2}/{2:D2} {3:D2}:{4:D2}:{5:D2} ", thisDate.Day, thisDate.Month, thisDate.Year, thisDate.Hour, thisDate.Minute, thisDate.Second);
	}


	// when answer uploaded: update questiondata/question completed & progress bar
	//Function for setQuestAnswered
	private void setQuestionDataAnswered()
	{
		print ("currAlinea:" + current_alinea_index);
		
		setAlineaData ("already_answered", "true");
		incrementAlineaNumAnswered ();
		navSelectAlinea.setCheck (current_alinea_index, true);

		if (findQuestion_isCompleted()) {
			setQuestionData ("question_completed", "true"); 
			navSelectQuestion.setCheck (current_question_index, true);
		}

		if (isOffline) {
			SimpleJSON.JSONNode qData = getQuestionOfflineNode (getIdWorksheet (), getQuestionData ("id_question"));
			qData ["question_completed"] = getQuestionData ("question_completed");

			SimpleJSON.JSONNode alData = getAlineaOfflineNode (qData, getAlineaData ("id_alinea"));
			alData ["already_answered"] = "true";
			getWorksheetOfflineNode (getIdWorksheet ()) ["questions"] ["numeroAlineasResolvidas"] = (string)this.getFichaData ("numeroAlineasResolvidas");

			if (getAlineaData ("number_images_resolution") != null)
				alData ["number_images_resolution"] = getAlineaData ("number_images_resolution");
			
			saveOfflineNode ();
		}
		
		updateProgressBar ();
	}


	// dont forget number of alineas answered
	private void incrementAlineaNumAnswered(){
		setFichaData ("numeroAlineasResolvidas", "" + (int.Parse ((string)this.getFichaData ("numeroAlineasResolvidas")) + 1));
	}


	// get if question is completed based on all alineas completion
	private bool findQuestion_isCompleted(){
		int numberAlienasFinished = 0;
		for (int i = 0; i < getAlineaCount (); i++) {
			if (bool.Parse (getAlineaData (i, "already_answered")))
				numberAlienasFinished += 1;
			else
				break;
		}
		return  numberAlienasFinished == getAlineaCount();//all alineas solved
	}


	// get if worksheet is Completed (all questions resolved)
	private bool findWorksheet_isAllCompleted(){
		int numberQuestionsFinished = 0;
		for (int i = 0; i < getQuestionCount (); i++) {
			if (bool.Parse (getQuestionData (i, "question_completed")))
				numberQuestionsFinished += 1;
			else
				break;
		}
		return numberQuestionsFinished == getQuestionCount();//all questions solved
	}

	// get if worksheet is Completed (all questions resolved)
	private bool findWorksheet_isAllCompleted_PreUpload(){
		
		int numTotalAlineas = int.Parse ((string)questionData ["numeroTotalAlineas"]);
		int numAliasTutorial = int.Parse ((string)questionData ["numeroAlineasTutorial"]);
		int resolvedAlineasB4Upload = int.Parse ((string)questionData ["numeroAlineasResolvidas"]);

		return resolvedAlineasB4Upload + numAliasTutorial == numTotalAlineas - 1;
	}

	
	//Function for initProgressBar
    private void initProgressBar()
    {
		slider_progressBar.maxValue = int.Parse ((string)getFichaData ("numeroTotalAlineas")) - int.Parse ((string)getFichaData ("numeroAlineasTutorial"));
		updateProgressBar ();
    }

    //Function for updateProgressBar
    private void updateProgressBar()
    {
		slider_progressBar.value = int.Parse ((string)getFichaData ("numeroAlineasResolvidas"));
    }








    // textures vars,  Question/Answer Image files
    //Function for getImageQuestion
    private void getImageQuestion()
    {

		// tudo default:
		if (cacheQuestImg != null)
			cacheQuestImg = null;
		img_center.texture = null;
		img_left_side.texture = null;
		leftPDFViewer.gameObject.SetActive(false);
		leftPDFViewer.transform.parent.gameObject.SetActive(false);
		centerPDFViewer.gameObject.SetActive(false);
		centerPDFViewer.transform.parent.gameObject.SetActive(false);
		cacheQuestPDF = null;

		string url;
		if (isOffline) {
			url = GLOBALS.loadQuestionFile(getQuestionData ("id_question") );
		}
		else
			url = URL_main_address+"get_question_image?idquestion="+(getQuestionData ("id_question"));


		if (getQuestionData ("question_file_type").ToLowerInvariant () == "pdf") {
			// PDF Question
			print ("getPDFQuestion:" + url);
			numImagesLoading++;
			pdfManager.getPDF(url, delegate(byte[] pdf) {
				this.cacheQuestPDF = pdf;
				numImagesLoading--;
			});
			
		} else if (getQuestionData ("question_file_type").ToLowerInvariant () == "png") {			
			// PNG Question
			print ("getPNGQuestion:" + url);
			numImagesLoading++;
			imageManager.getImage(url, delegate(Texture2D tex) {
				cacheQuestImg = tex;
				numImagesLoading--;
			});

		}
    }
    

    //Function for getDetailedImage
    private void getImageIntruction()
    {

		// tudo default:
		if (cacheInstruImg != null)
			cacheInstruImg = null;
		img_right_side.texture = null;
		rightPDFViewer.gameObject.SetActive(false);
		rightPDFViewer.transform.parent.gameObject.SetActive (false);
		cacheInstruPDF = null;

		if (getAlineaData ("exist_instrunctions") == "false")
			return;
		
		string url;
		if (isOffline) {
			url = GLOBALS.loadInstructionsFile(getAlineaData ("id_alinea") );
		}
		else
			url = URL_main_address+"get_alinea_file?idalinea="+(getAlineaData ("id_alinea"))+"&whichfile=INSTRUCTIONS";


		if (getAlineaData ("instructions_file_type").ToLowerInvariant () == "pdf") {
			// PDF Question
			print ("getPDFInstruction:" + url);
			numImagesLoading++;

			pdfManager.getPDF(url, delegate(byte[] pdf) {
				this.cacheInstruPDF = pdf;
				rightPDFViewer.BytesSupplierFunctionName = "getInstruPDFBytes";
				rightPDFViewer.gameObject.SetActive(true);
				rightPDFViewer.transform.parent.gameObject.SetActive(true);
				numImagesLoading--;
			});

		} else if (getAlineaData ("instructions_file_type").ToLowerInvariant () == "png") {		
			// PNG Question
			print ("getPNGInstruction:" + url);
			numImagesLoading++;
			imageManager.getImage(url, delegate(Texture2D tex) {
				cacheInstruImg = tex;
				numImagesLoading--;
			});
		}
    }


	// Answer
	// Function to call answer
	private void getAnswer()
	{
		if (getAlineaData("what_type_open_answer") == "WRITE")
			getTextualAnswer (false);
		else
			getFotoAnswer ();

	}


	// Function to call answer in case of FOTO
	private void getFotoAnswer()
	{
		int numberFotos = int.Parse (getAlineaData ("number_images_resolution"));
		if (numberFotos > 1) {
			for (int i = 0; i < numberFotos; i++)
				navSelectAnswer.addItem ("" + (i + 1), Color.black, getAnswerWrap);
			navSelectAnswer.setPos (0);
		} else
			StartCoroutine (getAnswer (null));
	}

	// Function to call answer in case of FOTO -> get & show answer
	private void getAnswerWrap(int i)
	{
		StartCoroutine (waitGetAnswer());
	}

	// Function to call answer in case of FOTO -> get & show answer
	private IEnumerator waitGetAnswer()
	{
		StartCoroutine (getAnswer (null));
		while (numImagesLoading > 0)
			yield return typeof(WaitForEndOfFrame);

		img_left_side.texture = cacheAnswerImg;
		adjustRatio (img_left_side);	
	}


	// Function to call answer in case of FOTO
	private IEnumerator getAnswer(Texture2D toLocalStore)
	{

		if (cacheAnswerImg != null)
			cacheAnswerImg = null;
		img_left_side.texture = null;

		string url;
		if (isOffline) {
			url = GLOBALS.loadAnswerFile(getAlineaData ("id_alinea") );
		}
		else
			url = URL_main_address + "get_resolution_image?iduser=" + getIdUserAnswer() + "&idalinea=" + getAlineaData("id_alinea") + "&what_todo=" + alineaTypeToString();

		if (toLocalStore != null) {
			if (isOffline)
				yield break;
			
			var fotos = freshFotosTex;
			if (fotos == null) {
				imageManager.storeImage (url, toLocalStore);
				print ("saveAnswer:" + url);
			} else {
				for (int i = 1; i <= fotos.Count; i++)
					imageManager.storeImage (url + (i <= 1 ? "" : "&image_number=" + i), fotos [i - 1]);
			}
			yield break;
		}

		numImagesLoading++;


		if (isMulChoice () || isTrueFalse ()) {
			print ("getAnswer:" + url);
			WWW w = new WWW(url);
			yield return w;
			if (w.error != null || w.text == string.Empty)
			{
				print ("getAswer erro:" + w.error);
				w.Dispose ();
				numImagesLoading--;
				yield break;
			}
			answerMultiChoice = w.text;
			print ("MultiChoiceAnswerTxt:" + w.text);
			w.Dispose ();
			w = null;
			numImagesLoading--;
		} else if (getAlineaData ("what_type_open_answer") == "UPLOAD_FILE") {			
			print ("getPDFAnswer:" + url);
			pdfManager.getPDF(url, delegate(byte[] pdf) {
				cacheAnswerPDF = pdf;
				leftPDFViewer.BytesSupplierFunctionName = "getAnswerPDFBytes";
				leftPDFViewer.gameObject.SetActive(true);
				leftPDFViewer.transform.parent.gameObject.SetActive(true);
				numImagesLoading--;
			});
		} else {			
			// FOTO get
			// add number of answer to url
			if (navSelectAnswer != null && navSelectAnswer.count() > 1) {
				int image = navSelectAnswer.getPos ()+1;
				// set auo-submitted image url names (Bug)
				if (isOffline)
					url = url + (image <= 1 ? "" : "_" + image);
				else
					url = url + (image <= 1 ? "" : "&image_number=" + image);
			}
			print ("getAnswer:" + url);
			imageManager.getImage (url, delegate(Texture2D tex) {
				cacheAnswerImg = tex;
				numImagesLoading--;
			});
		}
	}



	// Function to call answer in case of WRITE (TEXT)
	private string getTextualAnswer (bool getURL)
	{
		
		string url;
		if (isOffline) {
			url = GLOBALS.loadAnswerFile(getAlineaData ("id_alinea") );
		}
		else
			url = URL_main_address + "get_resolution_image?iduser=" + getIdUserAnswer() + "&idalinea=" + getAlineaData("id_alinea") + "&what_todo=" + alineaTypeToString() + "&what_type_open_answer=WRITE";


		if (getURL) {
			return url;
		} else {
			numImagesLoading++;
			print ("getTextAnswer:" + url);
			textAnswerManager.getPDF (url, delegate(byte[] text) {
				if (text != null && text.Length > 0) {
					textResponse.text = (WWW.UnEscapeURL (Encoding.UTF8.GetString (text)));
					BigTextResponse.text = textResponse.text;
				}
				else{
					textResponse.text = "empty";
					BigTextResponse.text = "empty";
				}
				numImagesLoading--;
			});
			return null;
		}


	}



	//Function for answers UPLOAD_TEXT
	private IEnumerator uploadAnswer(string textAnswer)
	{

		// OFFLINE
		if (isOffline) {
			// save answerData
			SimpleJSON.JSONClass answerNode = new SimpleJSON.JSONClass ();
			setOfflineJSON (answerNode);
			answerNode["what_type_open_answer"] = "WRITE";


			// save text in file
			try {
				System.IO.File.WriteAllBytes (GLOBALS.saveAnswerFile (getAlineaData ("id_alinea")), System.Text.Encoding.UTF8.GetBytes(WWW.EscapeURL (textAnswer)));
				this.uploadStatus = UploadStatus.SUCCESS;
			} catch (System.Exception e) {
				print ("saveFile answer Failed:" + e.ToString ());
				this.uploadStatus = UploadStatus.FAIL;
				yield break;
			}



			SimpleJSON.JSONNode alineaNode = getAlineaOfflineNode (getIdWorksheet (), getQuestionData ("id_question"), getAlineaData ("id_alinea"));
			alineaNode ["answerData"] = answerNode;
			saveOfflineNode ();


		} else {

			// ONLINE
			string url = URL_main_address + "upload_problem_resolution";
			WWWForm form = new WWWForm ();
			setUploadForm(form);
			form.AddField ("what_type_open_answer", "WRITE");
			form.AddField("text_answer", WWW.EscapeURL(textAnswer));


			print ("uploadTextAnswer:" + url + "\nPOST:" + Encoding.UTF8.GetString (form.data));
			numImagesLoading++;
			WWW w = new WWW(url, form);
			yield return w;
			numImagesLoading--;
			if (w.error != null || w.text == string.Empty)
			{
				print ("uploadTextAnswer erro: " + w.error);
				this.uploadStatus = UploadStatus.FAIL;
				w.Dispose ();
				w = null;
				yield break;
			}
			this.uploadStatus = UploadStatus.SUCCESS;
			w.Dispose ();
			w = null;

			// cache text local
			textAnswerManager.storeData (getTextualAnswer (true), Encoding.UTF8.GetBytes (WWW.EscapeURL (textAnswer)));
		}
	}


	//Function for answers UPLOAD_PDF
	private IEnumerator uploadAnswer(byte[] pdfAnswer)
	{

		// OFFLINE
		if (isOffline) {
			// save answerData
			SimpleJSON.JSONClass answerNode = new SimpleJSON.JSONClass ();
			setOfflineJSON (answerNode);
			answerNode["what_type_open_answer"] = "UPLOAD_FILE";

			// save pdf in file
			try {
				System.IO.File.WriteAllBytes (GLOBALS.saveAnswerFile (getAlineaData ("id_alinea")), pdfAnswer);
				this.uploadStatus = UploadStatus.SUCCESS;
			} catch (System.Exception e) {
				print ("saveFile answer Failed:" + e.ToString ());
				this.uploadStatus = UploadStatus.FAIL;
				yield break;
			}


			SimpleJSON.JSONNode alineaNode = getAlineaOfflineNode (getIdWorksheet (), getQuestionData ("id_question"), getAlineaData ("id_alinea"));
			alineaNode ["answerData"] = answerNode;
			saveOfflineNode ();


		} else {
			// ONLINE
			string url = URL_main_address + "upload_problem_resolution";
			WWWForm form = new WWWForm ();
			setUploadForm(form);
			form.AddField ("what_type_open_answer", "UPLOAD_FILE");
			form.AddBinaryData ("imageAnswer", pdfAnswer);


			print ("uploadPDFAnswer:" + url + "\nPOST:" + Encoding.UTF8.GetString (form.data));


			numImagesLoading++;
			WWW w = new WWW(url, form);
			progress_Indicator progressScript = uploadProgressPanel.GetComponent<progress_Indicator>();
			progressScript.openPanel("");
			while(!w.isDone )                  
			{
				progressScript.setProgress(w.uploadProgress);
				yield return typeof(WaitForEndOfFrame);
			}
			progressScript.closePanel();
			numImagesLoading--;
			if (w.error != null || w.text == string.Empty)
			{
				print ("uploadTextAnswer erro: " + w.error);
				this.uploadStatus = UploadStatus.FAIL;
				w.Dispose ();
				w = null;
				yield break;
			}
			this.uploadStatus = UploadStatus.SUCCESS;
			w.Dispose ();
			w = null;

			// cache pdf
			string urlCache = URL_main_address + "get_resolution_image?iduser=" + getIdUserAnswer() + "&idalinea=" + getAlineaData("id_alinea") + "&what_todo=" + alineaTypeToString();
			pdfManager.storeData (urlCache, pdfAnswer);

		}

	}



	//Function for answers UPLOAD_IMAGE
	private void uploadImageAnswer()
	{

		if (CtrlCamera.cameraState == CameraState.TIRA_FOTO) {
			freshFotoTex = CtrlCamera.freshFotoTex;
			StartCoroutine(confirmFotoAnswer());
		}

		if (CtrlCamera.cameraState == CameraState.TIRA_MULTI_FOTO) {
			freshFotosTex = CtrlCamera.freshFotosTex;
			StartCoroutine (confirmMultiFotoAnswer ());
		}

		
	}

	//Function for answers UPLOAD_IMAGE
	private IEnumerator uploadAnswer()
	{

		// OFFLINE
		if (isOffline) {
			// save answerData
			SimpleJSON.JSONClass answerNode = new SimpleJSON.JSONClass ();
			setOfflineJSON (answerNode);

			SimpleJSON.JSONNode alineaNode = getAlineaOfflineNode (getIdWorksheet (), getQuestionData ("id_question"), getAlineaData ("id_alinea"));
			alineaNode ["answerData"] = answerNode;

			// save image in file
			try {
				if (!isMulChoice () && !isTrueFalse ()) {
					
					answerNode ["number_images_resolution"] = "1";

					System.IO.File.WriteAllBytes (GLOBALS.saveAnswerFile (getAlineaData ("id_alinea")), freshFotoTex.EncodeToJPG ());
				} else
					System.IO.File.WriteAllBytes (GLOBALS.saveAnswerFile (getAlineaData ("id_alinea")), System.Text.Encoding.UTF8.GetBytes (getAnswerMultiChoice ()));
				this.uploadStatus = UploadStatus.SUCCESS;
			} catch (System.Exception e) {
				print ("saveFile answer Failed:" + e.ToString ());
				this.uploadStatus = UploadStatus.FAIL;
				yield break;
			}

			saveOfflineNode ();


		} else {

			// ONLINE
			string url = URL_main_address + "upload_problem_resolution";
			WWWForm form = new WWWForm ();
			setUploadForm(form);

			print ("freshFotoTex:" + (freshFotoTex != null));
			if (!isMulChoice() && !isTrueFalse()) {
				StartCoroutine (getAnswer (freshFotoTex));
				form.AddBinaryData ("imageAnswer", freshFotoTex.EncodeToJPG (), "photoMILAGE.png", "image/jpg");
			}

			print ("uploadImageAnswer:" + url + "\nPOST:" + System.Text.Encoding.UTF8.GetString (form.data));
			numImagesLoading++;
			WWW w = new WWW(url, form);
			yield return w;
			numImagesLoading--;
			if (w.error != null || w.text == string.Empty)
			{
				print ("uploadImageAnswer erro: " + w.error);
				this.uploadStatus = UploadStatus.FAIL;
				w.Dispose ();
				w = null;
				yield break;
			}
			
			print("reply:" + w.text);
			this.uploadStatus = UploadStatus.SUCCESS;
			w.Dispose ();
			w = null;
		}
	}



	//Function for answers UPLOAD_MULTI_IMAGE
	private IEnumerator uploadMultiAnswer()
	{
		var fotos = freshFotosTex;

		// OFFLINE
		if (isOffline) {
			// save answerData
			SimpleJSON.JSONClass answerNode = new SimpleJSON.JSONClass ();
			setOfflineJSON (answerNode);

			if (fotos.Count > 0)
				answerNode["number_images_resolution"] = "" + fotos.Count;

			SimpleJSON.JSONNode alineaNode = getAlineaOfflineNode (getIdWorksheet (), getQuestionData ("id_question"), getAlineaData ("id_alinea"));
			alineaNode ["answerData"] = answerNode;
			saveOfflineNode ();

			// save image in file
			try {
				for (int i = 1; i <= fotos.Count; i++)
					System.IO.File.WriteAllBytes (GLOBALS.saveAnswerFile (getAlineaData ("id_alinea")) + (i <= 1 ? "" : "_" + i), fotos [i - 1].EncodeToJPG ());
				this.uploadStatus = UploadStatus.SUCCESS;
			} catch (System.Exception e) {
				print ("saveFile answer Failed:" + e.ToString ());
				this.uploadStatus = UploadStatus.FAIL;
				yield break;
			}

		} else {

			// ONLINE
			string url = URL_main_address + "upload_problem_resolution";
			WWWForm form = new WWWForm ();
			setUploadForm(form);

			StartCoroutine (getAnswer (freshFotosTex[0])); 
			form.AddField ("problem_resolution_part_count", fotos.Count);
			for (int i = 1; i <= fotos.Count; i++)
				form.AddBinaryData ("imageAnswer" + (i <= 1 ? "" : "_p" + i), fotos [i - 1].EncodeToJPG (), "photoMILAGE.png", "image/jpg");

			print ("upload Answer:" + url + "\nPOST:" + System.Text.Encoding.UTF8.GetString (form.data));
			numImagesLoading++;
			WWW w = new WWW(url, form);
			yield return w;
			numImagesLoading--;
			if (w.error != null || w.text == string.Empty)
			{
				print ("uploadMultiImageAnswer erro: " + w.error);
				this.uploadStatus = UploadStatus.FAIL;
				w.Dispose ();
				w = null;
				yield break;
			}
			print("reply:" + w.text);
			this.uploadStatus = UploadStatus.SUCCESS;
			w.Dispose ();
			w = null;
		}
	}



	private void setUploadForm(WWWForm form){
		
		form.AddField ("idyear", getIdYear ());
		form.AddField ("idchapter", getIdChapter ());
		form.AddField ("idtheme", getIdTheme ());
		form.AddField ("idworksheet", getIdWorksheet ());
		form.AddField ("idquestion", (getQuestionData ("id_question")));
		form.AddField ("idalinea", getAlineaData ("id_alinea"));
		form.AddField ("iduser", getIdUser ());
		form.AddField ("ip_address", PlayerPrefs.GetString ("ipAddress"));
		form.AddField ("gps_address", PlayerPrefs.GetString ("gpsAddress"));
		form.AddField ("gps_location", PlayerPrefs.GetString ("gpsLocation"));
		form.AddField ("timestamp", getTimeStamp());
		form.AddField ("what_todo", alineaTypeToString ());
		form.AddField ("worksheet_completed", (findWorksheet_isAllCompleted_PreUpload() && (string)getFichaData ("difficulty") != "" + appConstants.WORKSHEET_DIFF_EXAM).ToString ().ToLower ());

		form.AddField ("multiplechoicevalue", getAnswerMultiChoice ());
	}




	private void setOfflineJSON(SimpleJSON.JSONNode answerNode){

		answerNode ["idyear"] = getIdYear ();
		answerNode ["idchapter"] = getIdChapter ();
		answerNode ["idtheme"] = getIdTheme ();
		answerNode ["idworksheet"] = getIdWorksheet ();
		answerNode ["idquestion"] = (getQuestionData ("id_question"));
		answerNode ["idalinea"] = getAlineaData ("id_alinea");
		answerNode ["iduser"] = getIdUser ();
		answerNode ["ip_address"] = PlayerPrefs.GetString ("ipAddress");
		answerNode ["gps_address"] = PlayerPrefs.GetString ("gpsAddress");
		answerNode ["gps_location"] = PlayerPrefs.GetString ("gpsLocation");
		answerNode ["timestamp"] = getTimeStamp();
		answerNode ["what_todo"] = alineaTypeToString ();
		answerNode ["worksheet_completed"] = (findWorksheet_isAllCompleted_PreUpload() && (string)getFichaData ("difficulty") != "" + appConstants.WORKSHEET_DIFF_EXAM).ToString ().ToLower ();

		answerNode ["multiplechoicevalue"] = getAnswerMultiChoice ();
	}


	// -------------------------
	// - POINTS

	//Function for btn_submitPointsOpenAnswer
	private IEnumerator btn_submit_evaluationPoints(string idUserAnswer, int points)
	{
		// args for request, but necessary in offline-case also...
		string urlArgs = "upload_evaluation_points?"
			+ "iduseranswer=" + idUserAnswer 
		    + "&idalinea=" + getAlineaData ("id_alinea") 
		    + "&iduserevaluator=" + getIdUser()
			+ "&points=" + points
			+ "&what_todo=" + ((!isEvalOthers ()) ? "SELF_EVALUATION" : "PEER_EVALUATION")			
			+ "&difficulty_level_worksheet=" + getQuestionData ("difficulty_level")
		    + "&timestamp=" + WWW.EscapeURL (getTimeStamp ()) 
		    + "&idyear=" + getIdYear ();


		if (isOffline) {
			SimpleJSON.JSONNode alNode = getAlineaOfflineNode (getIdWorksheet (), getQuestionData ("id_question"), getAlineaData ("id_alinea"));
			alNode["evalUrlArgs"] = urlArgs;
			saveOfflineNode ();
		} else {
			print ("upload_evaluationPoints:" + URL_main_address + urlArgs); 
			numImagesLoading++;
			WWW w = new WWW(URL_main_address + urlArgs);
			yield return w;
			numImagesLoading--;
			if (w.error != null || w.text == string.Empty)
			{
				print ("submit_evaluationPoints erro:" + w.error);
				this.uploadStatus = UploadStatus.FAIL;
				w.Dispose ();
				w = null;
				yield break;
			}
			print ("studentPoints:" + w.text);

			SimpleJSON.JSONNode reply = SimpleJSON.JSON.Parse (w.text);
			PlayerPrefs.SetString ("total_points", reply ["points"]);

			w.Dispose ();
			w = null;

		}
		this.uploadStatus = UploadStatus.SUCCESS;

		if (!isMulChoice () && ! isTrueFalse ())
			setAlineaData ("auto_evaluation", inputField_points.text);
		else  if (getAlineaData ("option_correct_answer") == getAnswerMultiChoice ())
			setAlineaData ("auto_evaluation", getAlineaData ("number_points"));
		else
			setAlineaData ("auto_evaluation",  "0");
		inputField_self_points.text = getAlineaData ("auto_evaluation");

		print ("POINTS INPUT FIELD !!!!!" + inputField_points.text);

	}




	// ---------------------------
	// offline - save and get json data

	private SimpleJSON.JSONNode fichasOffline;


	// worksheet offline node
	private SimpleJSON.JSONNode getWorksheetOfflineNode(string idWorksheet){

		if (fichasOffline == null)
			fichasOffline = SimpleJSON.JSON.Parse (PlayerPrefs.GetString ("FichasOffline"));

		int id_worksheet = int.Parse (idWorksheet);

		foreach (SimpleJSON.JSONNode ws in fichasOffline ["worksheets"].Childs) {
			if (int.Parse ((string)ws ["id_worksheet"]) == id_worksheet)
				return ws;
		}
		return null;
	}

	// question offline node
	private SimpleJSON.JSONNode getQuestionOfflineNode(string idWorksheet, string IdQuestion){

		if (fichasOffline == null)
			fichasOffline = SimpleJSON.JSON.Parse (PlayerPrefs.GetString ("FichasOffline"));

		int id_worksheet = int.Parse (idWorksheet);
		int id_question = int.Parse (IdQuestion);

		foreach (SimpleJSON.JSONNode ws in fichasOffline ["worksheets"].Childs) {
			if (int.Parse ((string)ws ["id_worksheet"]) == id_worksheet) {
				foreach (SimpleJSON.JSONNode qs in ws ["questions"]["questions"].Childs) {
					if (int.Parse ((string)qs ["id_question"]) == id_question)
						return qs;
				}
			}
		}
		return null;
	}

	// alinea offline node
	private SimpleJSON.JSONNode getAlineaOfflineNode(string idWorksheet, string IdQuestion, string idAlinea){

		SimpleJSON.JSONNode qsNode = this.getQuestionOfflineNode (idWorksheet, IdQuestion);
		return getAlineaOfflineNode (qsNode, idAlinea);
	}

	// alinea offline node
	private SimpleJSON.JSONNode getAlineaOfflineNode(SimpleJSON.JSONNode qsNode, string idAlinea){
		if (qsNode != null) {
			int id_alinea = int.Parse (idAlinea);
			foreach (SimpleJSON.JSONNode al in qsNode ["alineas"].Childs) {
				if (int.Parse ((string)al ["id_alinea"]) == id_alinea)
					return al;
			}
		}
		return null;
	}


	private void saveOfflineNode(){
		if (fichasOffline != null)
			PlayerPrefs.SetString ("FichasOffline", fichasOffline.ToString ());
	}	
	








	// Funçõesd get BYTES da PDF
	public byte[] getLinkPDFBytes ()
	{
		return cacheLinkPDF;
	}

	public byte[] getQuestPDFBytes ()
	{
		return cacheQuestPDF;
	}

	public byte[] getInstruPDFBytes ()
	{
		return cacheInstruPDF;
	}

	public byte[] getAnswerPDFBytes ()
	{
		return cacheAnswerPDF;
	}



	// -----------------
	// Shrink/Expand operations
	public void ShrinkImage (){
		left_side_Big_panel.gameObject.SetActive (false);
	}

	public void ShrinkInstruction (){
		scrollView_img_Big_side.gameObject.SetActive (false);
	}

	public void ShrinkText (){
		BigTextResponseScroll.gameObject.SetActive (false);
	}

	public void ExpandImage (){
		img_left_side_Big.texture = cacheAnswerImg;
		adjustRatio (img_left_side_Big);
		left_side_Big_panel.gameObject.SetActive (true);
	}

	public void ExpandCenterImage ()
	{
		img_left_side_Big.texture = cacheQuestImg;
		adjustRatio (img_left_side_Big);
		left_side_Big_panel.gameObject.SetActive (true);
	}

	public void ExpandInstruction (){
		scrollView_img_Big_side.gameObject.SetActive (true);
	}

	public void ExpandText (){
		BigTextResponseScroll.gameObject.SetActive (true);
	}




	// exercicios com imagens e pdf(s)
	bool isShowInstrucoes = true;
	private void reset_toggle_instruction_question ()
	{
		isShowInstrucoes = getAlineaData ("exist_instrunctions") == "true";
		onClick_swap_img_instruction_question ();
	}

	public void onClick_swap_img_instruction_question()
	{
		if(isShowInstrucoes == true)
		{
			print("view instruction");
			((Text)btn_imgShow_instr_ques.GetComponentInChildren(typeof(Text))).text = LANG_SETTINGS.showWorkSheet;
			((Text)btn_imgShow_instr_ques_Big.GetComponentInChildren(typeof(Text))).text = LANG_SETTINGS.showWorkSheet;
			if (cacheInstruImg != null) {
				print ("is in cacheInstruImg");
				img_right_side.texture = cacheInstruImg;
				img_Big_side.texture =  cacheInstruImg;
				scrollView_img_right_side.GetComponentInChildren<ZoomView>().resetZoom();
				scrollView_img_Big_side.GetComponentInChildren<ZoomView>().resetZoom();
				adjustRatio (img_right_side);
				adjustRatio (img_Big_side);
			} else {
				print (" instructions is a pdf file");
				rightPDFViewer.BytesSupplierFunctionName = "getInstruPDFBytes";
			}
			scrollView_img_right_side.gameObject.SetActive(cacheInstruImg != null);
			if (rightPDFViewer.gameObject.activeSelf)
				rightPDFViewer.ReloadDocument (0);
			rightPDFViewer.gameObject.SetActive(cacheInstruImg == null);
			rightPDFViewer.transform.parent.gameObject.SetActive(cacheInstruImg == null);
		}
		else
		{
			print("view question");
			((Text)btn_imgShow_instr_ques.GetComponentInChildren(typeof(Text))).text = LANG_SETTINGS.showInstruction;
			((Text)btn_imgShow_instr_ques_Big.GetComponentInChildren(typeof(Text))).text = LANG_SETTINGS.showInstruction;
			if (cacheQuestImg != null) {
				img_right_side.texture = cacheQuestImg;
				img_Big_side.texture = cacheQuestImg;
				scrollView_img_Big_side.GetComponentInChildren<ZoomView> ().resetZoom ();
				scrollView_img_right_side.GetComponentInChildren<ZoomView> ().resetZoom ();
				adjustRatio (img_right_side);
				adjustRatio (img_Big_side);
			} else {
				print ("hasPDFloaded:" + (getQuestPDFBytes ()!=null));
				rightPDFViewer.BytesSupplierFunctionName = "getQuestPDFBytes";
			}
			scrollView_img_right_side.gameObject.SetActive(cacheQuestImg != null);
			if (rightPDFViewer.gameObject.activeSelf)
				rightPDFViewer.ReloadDocument (0);
			rightPDFViewer.gameObject.SetActive(cacheQuestImg == null);
			rightPDFViewer.transform.parent.gameObject.SetActive(cacheQuestImg == null);
		}

		isShowInstrucoes = !isShowInstrucoes;
	}




	private void adjustRatio(RawImage tex){
		var rect = tex.gameObject.transform as RectTransform;

		if (tex.texture == null)
			return;

		if (mainCanvas == null)
			mainCanvas = tex.gameObject.GetComponentInParent<Canvas>();

		Rect rectImg = RectTransformUtility.PixelAdjustRect(rect, mainCanvas);
		float w1 = rectImg.width;
		float h1 = rectImg.height;

		float ratio = w1/h1;
		float ratioImg = (float)tex.texture.width / tex.texture.height;

		if(ratio <= ratioImg){
			var new_ratio = ratio/ratioImg;
			var scaleiAux = rect.localScale;
			scaleiAux.x = 1;
			rect.localScale = scaleiAux;
			var scaleAux = rect.localScale;
			scaleAux.y = new_ratio;
			rect.localScale = scaleAux;
		} else {
			var new_ratio = ratioImg/ratio;
			var scaleiAux = rect.localScale;
			scaleiAux.x = new_ratio;
			rect.localScale = scaleiAux;
			var scaleAux = rect.localScale;
			scaleAux.y = 1;
			rect.localScale = scaleAux;
		}
	}





	private Canvas mainCanvas;

	// Function for OnDestroy
	public void OnDestroy()
	{
		if (freshFotoTex != null) {
			Destroy (freshFotoTex);
			freshFotoTex = null;
		}
	}

}
