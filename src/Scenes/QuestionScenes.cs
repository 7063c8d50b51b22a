// The scenes play_questions, camera and VoiceRecorder, built in code (see SceneKit).
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Paroxe.PdfRenderer;

public static class QuestionScenes
{
	// play_questions: the worksheet's questions and sub-questions, every kind of answer, the points,
	// the videos, the voice answer's player, the PDFs, the rating panel and the chat.
	public static void PlayQuestions()
	{
		// Every controller of the scene sits on this one root object, so the GetComponent calls
		// below (play_questions, rateWorksheet, AudioController, chat, internetConnection,
		// language) all find their component here instead of on separate children.
		GameObject root = SceneKit.Obj("Canvas", null, typeof(Canvas), typeof(appConstants), typeof(language), typeof(internetConnection),
			typeof(play_questions), typeof(rateWorksheet), typeof(AudioController), typeof(chat));
		play_questions pq = root.GetComponent<play_questions>();
		// One slot prefab serves all three strips of this scene (question, sub-question, answer):
		// Nav hands the same object to each as itemPrefab, and it is passed to Fill at the end
		// with the chat prefabs.
		GameObject slot = NavSlot();

		// top bar
		pq.btnHome = Btn("btnHome", root, pq, "onClick_btn_home");
		pq.slider_progressBar = SceneKit.Obj("slider_progressBar", root, typeof(Slider)).GetComponent<Slider>();
		pq.btn_viewPDF = Btn("btn_viewPDF", root, pq, "onClick_viewPDF");
		GameObject info = SceneKit.Obj("panel_worksheetInfo", root);
		pq.panel_worksheetInfo = info;
		pq.lbl_year = SceneKit.Label("lbl_year", info);
		pq.lbl_chapter = SceneKit.Label("lbl_chapter", info);
		pq.lbl_theme = SceneKit.Label("lbl_theme", info);
		pq.lbl_level = SceneKit.Label("lbl_level", info);
		// The empty-worksheet message starts hidden; the same Text is given to language further
		// down as txt_emptyWS_Msg.
		pq.emptyWS_Msg = SceneKit.Label("emptyWS_Msg", root);
		pq.emptyWS_Msg.gameObject.SetActive(false);

		// navigation strips
		pq.panel_navigation = SceneKit.Obj("panel_navigation", root);
		// Both strips live under panel_navigation; their title labels are later given to language
		// as the question and sub-question titles.
		pq.navSelectQuestion = Nav("navSelectQuestion", pq.panel_navigation, slot);
		pq.navSelectAlinea = Nav("navSelectAlinea", pq.panel_navigation, slot);

		// center: the question while it is to be answered
		pq.scrollView_img_center = ImageView("scrollView_img_center", "img_center", "center", root, out pq.img_center);
		// The expand button is a child of the scroll view, so it shows and hides together with the
		// view.
		Btn("btn_expandCenterImage", pq.scrollView_img_center, pq, "ExpandCenterImage");
		pq.centerPDFViewer = Pdf("panel_centerPDF", "centerPDFViewer", root);
		// Pdf returns only the viewer, so its panel is reached through transform.parent; the
		// expand button goes on that panel, which Pdf left inactive.
		Btn("btn_expandCenterPDF", pq.centerPDFViewer.transform.parent.gameObject, pq, "ExpandCenterPDF");

		// left: the answer (photos, text, PDF, voice) or the question beside the instructions
		pq.scrollView_img_left_side = ImageView("scrollView_img_left_side", "img_left_side", "left", root, out pq.img_left_side);
		Btn("btn_expandImage", pq.scrollView_img_left_side, pq, "ExpandImage");
		// The answer strip starts hidden and uses the same slot prefab as the navigation strips.
		pq.navSelectAnswer = Nav("navSelectAnswer", root, slot);
		pq.navSelectAnswer.gameObject.SetActive(false);
		pq.leftPDFViewer = Pdf("panel_leftPDF", "leftPDFViewer", root);
		Btn("btn_expandPDF", pq.leftPDFViewer.transform.parent.gameObject, pq, "ExpandPDF");
		pq.textResponseScroll = SceneKit.Obj("textResponseScroll", root, typeof(ScrollRect));
		pq.textResponse = SceneKit.Label("textResponse", pq.textResponseScroll);
		Btn("btn_expandText", pq.textResponseScroll, pq, "ExpandText");
		// AudioPlayer wires the AudioController already on root to the player's controls and
		// returns the player object.
		pq.AudioPlayer = AudioPlayer(root, root.GetComponent<AudioController>());

		// right: the instructions, or the question when toggled
		pq.scrollView_img_right_side = ImageView("scrollView_img_right_side", "img_right_side", "right", root, out pq.img_right_side);
		Btn("btn_expandInstruction", pq.scrollView_img_right_side, pq, "ExpandInstruction");
		pq.rightPDFViewer = Pdf("panel_rightPDF", "rightPDFViewer", root);
		Btn("btn_expandPDFInstructions", pq.rightPDFViewer.transform.parent.gameObject, pq, "ExpandPDFInstructions");
		// The same swap handler is used by the big view's toggle (btn_imgShow_instr_ques_Big), so
		// either button switches between instructions and question.
		pq.btn_imgShow_instr_ques = SceneKit.TextButton("btn_imgShow_instr_ques", root, "btn_imgShow_instr_ques", pq, "onClick_swap_img_instruction_question");

		// answer buttons
		GameObject answer = SceneKit.Obj("panel_answer", root);
		pq.btn_camera_show = Btn("btn_camera_show", answer, pq, "onClick_btn_showCamera");
		// Stored on play_questions with neither a target nor a method given here.
		pq.btn_video_show = Btn("btn_video_show", answer, null, null);
		pq.btn_voice_show = Btn("btn_voice_show", answer, pq, "onClick_btn_voice");
		pq.btn_writeAnswer = Btn("btn_writeAnswer", answer, pq, "onClick_openWriteAnswer");
		pq.btn_pdfAnswer = Btn("btn_pdfAnswer", answer, pq, "onClick_openUploadAnswer");

		// multiple choice and true/false
		pq.panel_mulChoice = SceneKit.Obj("panel_mulChoice", root);
		foreach (string letter in new[] { "A", "B", "C", "D" })
		{
			// Btn gives the button its name as caption; the letter replaces it just below.
			Button option = Btn("btn" + letter, pq.panel_mulChoice, null, null);
			// The button itself is the click argument, so the one handler onClick_btn_mulChoiceOp
			// can tell which option was pressed.
			SceneKit.Click(option, pq, "onClick_btn_mulChoiceOp", option);
			SceneKit.Caption(option).text = letter;
		}
		pq.panel_true_false = SceneKit.Obj("panel_true_false", root);
		foreach (string letter in new[] { "V", "F" })
		{
			// The true/false buttons are not kept in a field; language finds them again by name
			// (btnV, btnF) to set their captions.
			Button option = Btn("btn" + letter, pq.panel_true_false, null, null);
			SceneKit.Click(option, pq, "onClick_btn_mulChoiceOp", option);
		}
		pq.img_chosenOption = SceneKit.Obj("img_chosenOption", root, typeof(RawImage)).GetComponent<RawImage>();
		// The caption label is a child of img_chosenOption, so it shows and hides with the
		// chosen-option image.
		SceneKit.Label("Text", pq.img_chosenOption.gameObject);

		// points: the input, the submit (also of a chosen option), the empty-points warning
		pq.inputField_points = SceneKit.Control<InputField>("inputField_points", root);
		// IntegerNumber lets only whole numbers be typed into the points field.
		pq.inputField_points.contentType = InputField.ContentType.IntegerNumber;
		SceneKit.On(pq.inputField_points.onValueChanged, pq, "onValueChanged_inputFieldPoints");
		pq.btn_submit_points_mulchoice = Btn("btn_submit_points_mulchoice", root, pq, "onClick_btn_submitPoints");
		pq.panelWarningPoints = SceneKit.Obj("panelWarningPoints", root);
		// Kept in a local so language can be given it as txt_pointsConfirmation.
		Text warningPoints = SceneKit.Label("txt_pointsConfirmation", pq.panelWarningPoints);
		Btn("btn_confirmPoints", pq.panelWarningPoints, pq, "onClick_btn_confirmPoints");
		Btn("btn_cancelPoints", pq.panelWarningPoints, pq, "onClick_btn_cancelPoints");

		// self and peer evaluation shown for an answered sub-question
		pq.panelAssessment = SceneKit.Obj("panelAssessment", root);
		Text autoTitle = SceneKit.Label("txt_auto_eval_title", pq.panelAssessment);
		pq.inputField_self_points = SceneKit.Control<InputField>("inputField_self_points", pq.panelAssessment);
		SceneKit.On(pq.inputField_self_points.onValueChanged, pq, "onValueChange_InputFieldPointsSelf");
		pq.panelAssessment.SetActive(false);
		pq.panelPeerAssessment = SceneKit.Obj("panelPeerAssessment", root);
		Text peerTitle = SceneKit.Label("txt_peer_eval_title", pq.panelPeerAssessment);
		pq.inputField_peer_points = SceneKit.Control<InputField>("inputField_peer_points", pq.panelPeerAssessment);
		// The peer field gets an Image added after it is made, and that Image is set as its target
		// graphic.
		pq.inputField_peer_points.gameObject.AddComponent<Image>();
		pq.inputField_peer_points.targetGraphic = pq.inputField_peer_points.GetComponent<Image>();
		// peer_points is the field's own text component, not a separate label, so it shows
		// whatever the field holds.
		pq.peer_points = pq.inputField_peer_points.textComponent;
		SceneKit.On(pq.inputField_peer_points.onValueChanged, pq, "onValueChange_InputFieldPointsPeer");
		pq.panelPeerAssessment.SetActive(false);

		// written answer
		pq.panel_writeAnswer = SceneKit.Obj("panel_writeAnswer", root);
		pq.labelTitle_writeAnswer = SceneKit.Label("labelTitle_writeAnswer", pq.panel_writeAnswer);
		pq.IF_writeAnswer = SceneKit.Control<InputField>("IF_writeAnswer", pq.panel_writeAnswer);
		// The placeholder is cast to Text so the write-answer title and hint can be set from
		// play_questions.
		pq.labelPlaceHolder_writeAnswer = (Text)pq.IF_writeAnswer.placeholder;
		pq.btn_submitWriteAnswer = Btn("btn_submitWriteAnswer", pq.panel_writeAnswer, pq, "onClick_submitWriteAnswer");
		pq.labelButtonSubmit_writeAnswer = SceneKit.Caption(pq.btn_submitWriteAnswer);
		Btn("btn_closeWriteAnswer", pq.panel_writeAnswer, pq, "onClick_closeWriteAnswer");

		// file answer: the file selector, whose OK button is the submit
		pq.panelUploadAnswer = SceneKit.Obj("panelUploadAnswer", root);
		pq.lbl_PanelTitle = SceneKit.Label("lbl_PanelTitle", pq.panelUploadAnswer);
		// The file selector is a child of the upload panel, so closing the panel hides the
		// selector and its buttons.
		GameObject selectorObj = SceneKit.Obj("uploadFileSelector", pq.panelUploadAnswer, typeof(fileSelector));
		fileSelector selector = selectorObj.GetComponent<fileSelector>();
		pq.uploadFileSelector = selector;
		// cenaObj points the selector back at the scene root.
		selector.cenaObj = root;
		// Only the PDF extension filter is added, so the file dialog offers PDF files.
		selector.extensions.Add(new SFB.ExtensionFilter("PDF", "pdf"));
		selector.text_label = SceneKit.Label("text_label", selectorObj);
		selector.filePath = SceneKit.Control<InputField>("filePath", selectorObj);
		selector.enterPathText = (Text)selector.filePath.placeholder;
		selector.openButtonText = SceneKit.Caption(Btn("btn_selectFile", selectorObj, selector, "onClick_Select"));
		pq.btn_submitUpload = Btn("btn_submitUpload", selectorObj, pq, "onClick_SubmitUploadAnswer");
		// The selector's OK button and the panel's submit are one Button, so showing OK shows the
		// submit and a click calls onClick_SubmitUploadAnswer.
		selector.OK = pq.btn_submitUpload;
		selector.OK.gameObject.SetActive(false);
		// KO is given no handler here; both OK and KO start hidden.
		selector.KO = Btn("KO", selectorObj, null, null);
		selector.KO.gameObject.SetActive(false);
		Btn("btn_closeUpload", pq.panelUploadAnswer, pq, "onClick_closeUploadAnswer");

		// videos
		pq.panel_btnVideos = SceneKit.Obj("panel_btnVideos", root);
		pq.btn_conciseVideo = Btn("btn_conciseVideo", pq.panel_btnVideos, pq, "onClick_btnShowConciseVideo");
		pq.btn_detailedVideo = Btn("btn_detailedVideo", pq.panel_btnVideos, pq, "onClick_btnShowDetailedVideo");
		// The video panel carries VideoController and rotationQuadWatchVideo; it is wired fully
		// and only then hidden.
		pq.panel_videoPlayer = SceneKit.Obj("panel_videoPlayer", root, typeof(VideoController), typeof(rotationQuadWatchVideo));
		VideoController video = pq.panel_videoPlayer.GetComponent<VideoController>();
		video.videoScreen = SceneKit.Obj("QuadWatchVideo", pq.panel_videoPlayer, typeof(RawImage)).GetComponent<RawImage>();
		video._timeText = SceneKit.Label("_timeText", pq.panel_videoPlayer);
		Btn("btn_playVideo", pq.panel_videoPlayer, video, "OnPlayClick");
		Btn("btn_closeVideo", pq.panel_videoPlayer, video, "close");
		pq.panel_videoPlayer.SetActive(false);

		// expanded views: the answer or question image, the instructions, the text answer, a PDF
		pq.left_side_Big_panel = SceneKit.Obj("left_side_Big_panel", root);
		// The returned view is not kept: it lives under left_side_Big_panel, so hiding that panel
		// hides the view.
		ImageView("scrollView_img_left_side_Big", "img_left_side_Big", "leftBig", pq.left_side_Big_panel, out pq.img_left_side_Big);
		Btn("btn_shrinkImage", pq.left_side_Big_panel, pq, "ShrinkImage");
		pq.left_side_Big_panel.SetActive(false);
		pq.scrollView_img_Big_side = ImageView("scrollView_img_Big_side", "img_Big_side", "bigSide", root, out pq.img_Big_side);
		// A second swap toggle inside the big view, calling the same handler as
		// btn_imgShow_instr_ques.
		pq.btn_imgShow_instr_ques_Big = SceneKit.TextButton("btn_imgShow_instr_ques_Big", pq.scrollView_img_Big_side, "btn_imgShow_instr_ques_Big", pq, "onClick_swap_img_instruction_question");
		Btn("btn_shrinkInstruction", pq.scrollView_img_Big_side, pq, "ShrinkInstruction");
		pq.scrollView_img_Big_side.SetActive(false);
		pq.BigTextResponseScroll = SceneKit.Obj("BigTextResponseScroll", root, typeof(ScrollRect));
		pq.BigTextResponse = SceneKit.Label("BigTextResponse", pq.BigTextResponseScroll);
		Btn("btn_shrinkText", pq.BigTextResponseScroll, pq, "ShrinkText");
		pq.BigTextResponseScroll.SetActive(false);
		GameObject bigPdf = SceneKit.Obj("panel_BigPDF", root);
		pq.BigPDFViewer = Pdf("frame_BigPDF", "BigPDFViewer", bigPdf);
		// Pdf leaves its frame inactive; the frame is turned back on here so the viewer shows
		// whenever panel_BigPDF does, and only the outer panel starts hidden.
		pq.BigPDFViewer.transform.parent.gameObject.SetActive(true);
		Btn("btn_shrinkPDF", bigPdf, pq, "ShrinkPDF");
		bigPdf.SetActive(false);

		// the worksheet's own PDF
		pq.panel_linkPDFViewer = SceneKit.Obj("panel_linkPDFViewer", root);
		pq.linkPDFViewer = SceneKit.Obj("linkPDFViewer", pq.panel_linkPDFViewer, typeof(PDFViewer)).GetComponent<PDFViewer>();
		// The close button passes false to showPanelLinkPDFViewer.
		Btn("btn_closeLinkPDF", pq.panel_linkPDFViewer, pq, "showPanelLinkPDFViewer", false);
		pq.panel_linkPDFViewer.SetActive(false);

		// rating: the panel's first child holds the comment, the stars (third child) and the submit
		rateWorksheet rate = root.GetComponent<rateWorksheet>();
		rate.panel_rateStars = SceneKit.Obj("panel_rateStars", root);
		// Children are made in the order frame title, comment field, stars, so the stars container
		// is the third child of rate_frame; adding a child before it would move that index.
		GameObject frame = SceneKit.Obj("rate_frame", rate.panel_rateStars);
		Text rateTitle = SceneKit.Label("txt_rate_worksheet", frame);
		InputField comment = SceneKit.Control<InputField>("inputField_comment", frame);
		// rateWorksheet gets the comment field's text component, not the InputField itself.
		rate.inputFieldStars = comment.textComponent;
		GameObject stars = SceneKit.Obj("stars", frame);
		// Stars are numbered 1 to 5 and each rateStars is given the shared container, so every
		// star can reach its siblings.
		for (int i = 1; i <= 5; i++)
		{
			GameObject star = SceneKit.Obj("star" + i, stars, typeof(RawImage), typeof(rateStars));
			star.GetComponent<rateStars>().backgroundStars = stars;
		}
		Button submitStars = Btn("btn_submitStars", frame, rate, "onClickSubmitStars");
		// The warning is stored as a GameObject so it can be toggled; its Text is fetched again
		// for language.
		rate.txt_warningStars = SceneKit.Label("txt_warningStars", frame).gameObject;
		rate.txt_warningStars.SetActive(false);
		rate.panel_rateStars.SetActive(false);

		// chat
		chat talk = root.GetComponent<chat>();
		// Chat sets talk.btnChat, so the copy into play_questions must come after this call.
		Chat(talk, root);
		pq.btnChat = talk.btnChat;

		// the upload progress, the message panel, the no-connection blocker, the spinner
		pq.uploadProgressPanel = SceneKit.Progress("uploadProgressPanel", root).gameObject;
		// The same confirmation script is given to the file selector, which must already exist
		// (made above), so both show messages on one panel.
		pq.confirmScript = SceneKit.Confirmation(root);
		selector.msgScript = pq.confirmScript;
		internetConnection net = root.GetComponent<internetConnection>();
		net.blocker_connectionError = SceneKit.Obj("blocker_connectionError", root, typeof(Image));
		Text blockerText = SceneKit.Label("txt_connectionError", net.blocker_connectionError);
		Btn("btn_retryConnection", net.blocker_connectionError, net, "onClick_btn_blocker_connectionError");
		// The connection blocker is wired and then hidden; its text goes to language below.
		net.blocker_connectionError.SetActive(false);
		SceneKit.Loading(root);

		// AudioController's render targets: none, the player only plays sound
		root.GetComponent<AudioController>().renderTarget = new GameObject[0];

		// language: only the labels this scene has are set, the rest stay empty as in the scene file.
		language lang = root.GetComponent<language>();
		// This block must stay after everything it reads: every label and button here was created
		// above.
		lang.blocker_connectionError = blockerText;
		lang.txt_btn_sendChat = SceneKit.Caption(talk.btnSendChat);
		lang.txt_inputField_message = (Text)talk.InputFieldMessage.placeholder;
		lang.txt_btn_oldMsg = SceneKit.Caption(talk.btnOldMsgs);
		lang.dropdownChat = talk.DropdownChat;
		lang.txtPicture = SceneKit.Caption(pq.btn_camera_show);
		lang.txt_conciseVideo = SceneKit.Caption(pq.btn_conciseVideo);
		lang.txt_detailedVideo = SceneKit.Caption(pq.btn_detailedVideo);
		lang.txt_submit_pointsAndMulchoice = SceneKit.Caption(pq.btn_submit_points_mulchoice);
		lang.txt_inputField_points = (Text)pq.inputField_points.placeholder;
		lang.txt_emptyWS_Msg = pq.emptyWS_Msg;
		lang.txt_questionTitle_nav_panel = pq.navSelectQuestion.title;
		lang.txt_alineaTitle_nav_panel = pq.navSelectAlinea.title;
		// The true/false buttons were not kept, so they are found by name under root.
		lang.txt_btn_true = SceneKit.Caption(SceneKit.Find("btnV", root).GetComponent<Button>());
		lang.txt_btn_false = SceneKit.Caption(SceneKit.Find("btnF", root).GetComponent<Button>());
		lang.txt_pointsConfirmation = warningPoints;
		lang.txt_rate_worksheet = rateTitle;
		lang.txt_enter_comment = (Text)comment.placeholder;
		lang.txt_btn_submit_rate_worksheet = SceneKit.Caption(submitStars);
		lang.txt_warningStars = rate.txt_warningStars.GetComponent<Text>();
		lang.txt_auto_eval_title = autoTitle;
		lang.txt_peer_eval_title = peerTitle;

		// Called last, after every field referring to the slot and the three chat prefabs has been
		// set.
		SceneKit.Fill(root, slot, talk.prefabChatMsg, talk.prefabchatDate, talk.prefabchatNickname);
	}

	// camera: one photo, or several into the photo strip, then back to play_questions.
	public static void Camera()
	{
		// The camera scene has its own slot prefab, used only by the photo strip.
		GameObject root = SceneKit.Obj("Canvas", null, typeof(Canvas), typeof(CtrlCamera));
		CtrlCamera cam = root.GetComponent<CtrlCamera>();
		GameObject slot = NavSlot();
		cam.camera_screen = SceneKit.Obj("camera_screen", root, typeof(RawImage)).GetComponent<RawImage>();
		cam.imgPreviewPhoto = SceneKit.Obj("imgPreviewPhoto", root, typeof(RawImage)).GetComponent<RawImage>();
		// The preview starts hidden; camera_screen is what shows at first.
		cam.imgPreviewPhoto.gameObject.SetActive(false);

		// CtrlCamera keeps the take-photo buttons as GameObjects, to show and hide them, while
		// delete and confirm are kept as Buttons.
		cam.btn_TakeFotoSingle = Btn("btn_TakeFotoSingle", root, cam, "onClick_TakeFoto").gameObject;
		cam.panel_OkCancelSingleFoto = SceneKit.Obj("panel_OkCancelSingleFoto", root);
		Btn("btn_okFoto", cam.panel_OkCancelSingleFoto, cam, "onClick_ConfirmFoto");
		Btn("btn_cancelFoto", cam.panel_OkCancelSingleFoto, cam, "onClick_CancelFoto");

		cam.navSelectFotos = Nav("navSelectFotos", root, slot);
		cam.btn_TakeFotoMulti = Btn("btn_TakeFotoMulti", root, cam, "onClick_TakeFotoMulti").gameObject;
		cam.panel_OkCancelMultiFoto = SceneKit.Obj("panel_OkCancelMultiFoto", root);
		Btn("btn_okFotoMulti", cam.panel_OkCancelMultiFoto, cam, "onClick_ConfirmFotoMulti");
		Btn("btn_cancelFotoMulti", cam.panel_OkCancelMultiFoto, cam, "onClick_CancelFotoMulti");
		cam.btn_DeleteFoto = Btn("btn_DeleteFoto", root, cam, "onClick_DeleteFoto");
		cam.btn_ConfirmMultiAnswer = Btn("btn_ConfirmMultiAnswer", root, cam, "onClick_confirmMultiAnswer");
		// The close button is not kept in a field; it stays bound to onClick_closeCamera.
		Btn("btn_closeCamera", root, cam, "onClick_closeCamera");
		SceneKit.Fill(root, slot);
	}

	// VoiceRecorder: record, stop, send (or cancel), then back to play_questions.
	public static void VoiceRecorder()
	{
		// global:: names the top-level VoiceRecorder type rather than this method of the same
		// name.
		GameObject root = SceneKit.Obj("Canvas", null, typeof(Canvas), typeof(appConstants), typeof(global::VoiceRecorder));
		global::VoiceRecorder rec = root.GetComponent<global::VoiceRecorder>();
		rec.txtStatus = SceneKit.Label("txtStatus", root);
		rec.btnRecord = Btn("btnRecord", root, rec, "startRecording");
		rec.btnStop = Btn("btnStop", root, rec, "stop");
		rec.btnSend = Btn("btnSend", root, rec, "send");
		rec.btnCancel = Btn("btnCancel", root, rec, "cancel");
		// language is added last and given no labels here.
		root.AddComponent<language>();
		SceneKit.Fill(root);
	}


	// ---- helpers

	// A button captioned with its name, its Image (added after it) the target graphic.
	static Button Btn(string name, GameObject parent, UnityEngine.Object target, string method, object argument = null)
	{
		// A null caption is passed, so the name becomes the caption (as SceneKit.Button is told).
		Button button = SceneKit.Button(name, parent, null, target, method, argument);
		button.gameObject.AddComponent<Image>();
		// Without an explicit target graphic the added Image would not be the one the button tints
		// on hover and press.
		button.targetGraphic = button.GetComponent<Image>();
		return button;
	}

	// A scroll view holding an image, zoomed by its ZoomView (the wheel, or the zoom buttons).
	static GameObject ImageView(string name, string imageName, string zoomName, GameObject parent, out RawImage image)
	{
		GameObject view = SceneKit.Obj(name, parent, typeof(RectTransform), typeof(ScrollRect), typeof(ZoomView));
		GameObject content = SceneKit.Obj("Content", view, typeof(RectTransform));
		view.GetComponent<ScrollRect>().content = (RectTransform)content.transform;
		ZoomView zoom = view.GetComponent<ZoomView>();
		// Zoom stays between the image's own size and four times it.
		zoom.minScale = 1f;
		zoom.maxScale = 4f;
		image = SceneKit.Obj(imageName, content, typeof(RawImage)).GetComponent<RawImage>();
		// The zoom buttons are children of the view, not of the content, so they do not scroll or
		// scale with the image.
		Btn("btn_zoomIn_" + zoomName, view, zoom, "stepIn");
		Btn("btn_zoomOut_" + zoomName, view, zoom, "stepOut");
		return view;
	}

	// A PDF viewer inside its parent panel, which the script shows and hides with it.
	static PDFViewer Pdf(string panelName, string viewerName, GameObject parent)
	{
		GameObject panel = SceneKit.Obj(panelName, parent);
		PDFViewer viewer = SceneKit.Obj(viewerName, panel, typeof(PDFViewer)).GetComponent<PDFViewer>();
		// Only the panel is deactivated; the viewer inside stays active and shows as soon as the
		// panel does.
		panel.SetActive(false);
		return viewer;
	}

	// A strip of slots: title, prev/next, the scroll view whose content gets the slots.
	static NavSelector Nav(string name, GameObject parent, GameObject slot)
	{
		GameObject go = SceneKit.Obj(name, parent, typeof(RectTransform), typeof(ScrollRect), typeof(NavSelector));
		NavSelector nav = go.GetComponent<NavSelector>();
		nav.title = SceneKit.Label("title", go);
		nav.btnPrev = Btn("btnPrev", go, nav, "onClickPrev");
		// content is made between btnPrev and btnNext, so it sits between them in the strip's
		// child order.
		GameObject content = SceneKit.Obj("content", go, typeof(RectTransform));
		nav.btnNext = Btn("btnNext", go, nav, "onClickNext");
		nav.scrollRect = go.GetComponent<ScrollRect>();
		nav.scrollRect.content = (RectTransform)content.transform;
		// The same RectTransform is the scroll rect's content and the strip's own content, so
		// slots added to it scroll.
		nav.content = (RectTransform)content.transform;
		nav.itemPrefab = slot;
		return nav;
	}

	// The slot prefab of the strips: a button labelled with its number, its photo, the answered
	// tick and the selection mask.
	static GameObject NavSlot()
	{
		GameObject slot = Engine.Prefab("NavItem");
		slot.AddComponent<Image>();
		Button button = slot.AddComponent<Button>();
		button.targetGraphic = slot.GetComponent<Image>();
		NavItem item = slot.AddComponent<NavItem>();
		item.button = button;
		// txtIndex is made before foto, so the label sits under the photo in the slot's child
		// order.
		item.txtIndex = SceneKit.Label("txtIndex", slot);
		item.foto = SceneKit.Obj("foto", slot, typeof(RawImage)).GetComponent<RawImage>();
		item.checkMark = SceneKit.Obj("checkMark", slot, typeof(Image));
		// The tick label is inside checkMark, so setCheck shows or hides both.
		SceneKit.Label("tick", item.checkMark, "answered");
		item.selectedMask = SceneKit.Obj("selectedMask", slot, typeof(Image));
		return slot;
	}

	// The voice answer's player (the AudioController on the scene's object drives it).
	static GameObject AudioPlayer(GameObject root, AudioController audio)
	{
		GameObject player = SceneKit.Obj("AudioPlayer", root);
		audio.playbut = Btn("playbut", player, audio, "OnPlayClick");
		audio._playButtonText = SceneKit.Caption(audio.playbut);
		audio._timeText = SceneKit.Label("_timeText", player);
		// The seek slider carries an EventTrigger, so presses and releases on it reach the
		// AudioController as well as value changes.
		audio.seek = SceneKit.Obj("seek", player, typeof(Slider), typeof(EventTrigger)).GetComponent<Slider>();
		SceneKit.On(audio.seek.onValueChanged, audio, "OnPositionChanged");
		EventTrigger trigger = audio.seek.GetComponent<EventTrigger>();
		trigger.triggers.Add(Entry(EventTriggerType.PointerDown, audio, "pointerDown"));
		// One PointerUp entry calls pointerUp and then onClickSeek, in the order they are added.
		EventTrigger.Entry up = Entry(EventTriggerType.PointerUp, audio, "pointerUp");
		SceneKit.On(up.callback, audio, "onClickSeek");
		trigger.triggers.Add(up);
		audio._volume = SceneKit.Obj("_volume", player, typeof(Slider)).GetComponent<Slider>();
		// Volume runs from the slider's default minimum up to 100 and starts at 50, half way.
		audio._volume.maxValue = 100f;
		audio._volume.value = 50f;
		SceneKit.On(audio._volume.onValueChanged, audio, "OnVolumeChanged");
		audio._rate = SceneKit.Obj("_rate", player, typeof(Slider)).GetComponent<Slider>();
		// Rate runs from half speed to double speed and starts at 1, normal speed.
		audio._rate.minValue = 0.5f;
		audio._rate.maxValue = 2f;
		audio._rate.value = 1f;
		SceneKit.On(audio._rate.onValueChanged, audio, "OnRateChanged");
		Btn("btn_stopAudio", player, audio, "OnStopClick");
		audio._snapshot = Btn("_snapshot", player, audio, "OnSnapshotClick");
		audio._debug = SceneKit.Label("_debug", player);
		return player;
	}

	/// <summary>
	/// Builds one EventTrigger entry for an event type, its callback bound to the given method.
	/// </summary>
	static EventTrigger.Entry Entry(EventTriggerType type, UnityEngine.Object target, string method)
	{
		EventTrigger.Entry entry = new EventTrigger.Entry();
		entry.eventID = type;
		SceneKit.On(entry.callback, target, method);
		return entry;
	}

	// The chat panel (closed at start by chat's Awake) and its message prefabs.
	static void Chat(chat talk, GameObject root)
	{
		// btnChat gets three listeners in this order: destroyPanelChat,
		// btnActiveOrDisable_PanelChat, BtnGetChat.
		talk.btnChat = Btn("btnChat", root, talk, "destroyPanelChat");
		SceneKit.Click(talk.btnChat, talk, "btnActiveOrDisable_PanelChat");
		SceneKit.Click(talk.btnChat, talk, "BtnGetChat");
		talk.PanelChat = SceneKit.Obj("PanelChat", root);
		talk.txtChatInfo = SceneKit.Label("txtChatInfo", talk.PanelChat);
		talk.DropdownChat = SceneKit.Control<Dropdown>("DropdownChat", talk.PanelChat);
		// PRIVATE is option 0 and TEACHER option 1; a change calls destroyPanelChat and then
		// BtnGetChat, as a click on btnChat does.
		talk.DropdownChat.options.Add(new Dropdown.OptionData("PRIVATE"));
		talk.DropdownChat.options.Add(new Dropdown.OptionData("TEACHER"));
		SceneKit.On(talk.DropdownChat.onValueChanged, talk, "destroyPanelChat");
		SceneKit.On(talk.DropdownChat.onValueChanged, talk, "BtnGetChat");
		talk.Dropdown_year = SceneKit.Control<Dropdown>("Dropdown_year", talk.PanelChat);
		talk.Dropdown_year.gameObject.SetActive(false);
		talk.ScrollbarChat = SceneKit.Obj("ScrollbarChat", talk.PanelChat, typeof(RectTransform), typeof(ScrollRect)).GetComponent<ScrollRect>();
		talk.content_chat = SceneKit.Obj("content_chat", talk.ScrollbarChat.gameObject, typeof(RectTransform));
		talk.ScrollbarChat.content = (RectTransform)talk.content_chat.transform;
		talk.ScrollbarChat.verticalScrollbar = SceneKit.Obj("verticalScrollbar", talk.ScrollbarChat.gameObject, typeof(Scrollbar)).GetComponent<Scrollbar>();
		SceneKit.On(talk.ScrollbarChat.onValueChanged, talk, "ScroolViewChatOnValueChange");
		// The older-messages button sits inside content_chat, so it scrolls with the messages; it
		// starts hidden.
		talk.btnOldMsgs = Btn("btnOldMsgs", talk.content_chat, talk, "MsgsGetMore");
		talk.btnOldMsgs.gameObject.SetActive(false);
		talk.InputFieldMessage = SceneKit.Control<InputField>("InputFieldMessage", talk.PanelChat);
		SceneKit.On(talk.InputFieldMessage.onValueChanged, talk, "onValueChange_inputFieldMessage");
		talk.btnSendChat = Btn("btnSendChat", talk.PanelChat, talk, "btn_sendMessage");
		// The send button starts disabled; its field's change handler is
		// onValueChange_inputFieldMessage.
		talk.btnSendChat.interactable = false;
		Btn("btnCloseChat", talk.PanelChat, talk, "btnActiveOrDisable_PanelChat");
		talk.prefabChatMsg = ChatPrefab("prefabChatMsg", "txtChatMsg");
		// Only the message prefab gets an Image; the date and nickname prefabs are just text.
		talk.prefabChatMsg.AddComponent<Image>();
		talk.prefabchatDate = ChatPrefab("prefabchatDate", "chatDate");
		talk.prefabchatNickname = ChatPrefab("prefabchatNickname", "chatName");
	}

	/// <summary>
	/// A prefab holding one label, named textName.
	/// </summary>
	static GameObject ChatPrefab(string name, string textName)
	{
		GameObject prefab = Engine.Prefab(name);
		SceneKit.Label(textName, prefab);
		return prefab;
	}
}
