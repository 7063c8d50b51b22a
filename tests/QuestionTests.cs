// Answering a worksheet (scenes play_questions, camera, VoiceRecorder): moving between questions,
// every kind of answer, the points, the videos and PDFs, peer evaluation, the rating and a failed
// upload tried again.
using System.IO;
using System.Linq;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class QuestionTests
{
	// Opens play_questions on a worksheet as choose_worksheet leaves it, with the preferences of
	// Ana's sign-in (login) and of the chosen year and worksheet.
	static App Open(string worksheet, int year = 0, bool peer = false, App app = null)
	{
		app ??= new App(scene: "VoiceRecorder");
		JSONNode y = JSON.Parse(app.SaveSignIn("ana@example.com", "ana123"))["years"][year];
		foreach (string key in new[] { "id_group", "id_teacher_group", "group_name", "teachername_group" })
		{
			PlayerPrefs.SetString(key, y[key]);
		}
		PlayerPrefs.SetString("id_year_vista1_5", y["id_year"]);
		PlayerPrefs.SetInt("years_dropdownValue", year);
		PlayerPrefs.SetString("current_id_worksheet", worksheet);
		PlayerPrefs.SetString("worksheet_link_PDF", worksheet == "3" ? "true" : "false");
		PlayerPrefs.SetString("avaliarOutros", peer ? "True" : "False");
		PlayerPrefs.SetString("prevScene", "choose_worksheet");
		play_questions.resetScene();
		CtrlCamera.cameraState = CameraState.NONE;
		app.Restart("play_questions");
		app.Run("wait 0.1");
		return app;
	}

	// The server's record of a sub-question for a user.
	static JSONNode Alinea(App app, string worksheet, string user, string alinea)
	{
		JSONNode data = JSON.Parse(app.Get("get_questions?idworksheet=" + worksheet + "&iduser=" + user));
		return data["questions"].Childs.SelectMany(q => q["alineas"].Childs).First(a => a["id_alinea"] == alinea);
	}

	static readonly string[] Photo = { "click btn_camera_show", "click btn_TakeFotoSingle", "click btn_okFoto" };

	// The strips, the question image, multiple choice and true/false with the points given
	// by the chosen option, the progress of answered sub-questions.
	[Fact]
	public void Answer_MovesBetweenQuestionsAndScoresTheChosenOption()
	{
		using App app = Open("1");
		string screen = app.Show();
		Assert.Contains("navSelectQuestion/content/1 [button, disabled] 1", screen);
		Assert.Contains("navSelectQuestion/content/1/checkMark/tick", screen);
		Assert.Contains("img_center [image 480x360]", screen);
		Assert.DoesNotContain("navSelectAlinea", screen);

		screen = app.Run("click navSelectQuestion/btnNext", "show");
		Assert.Contains("navSelectAlinea/content/a [button, disabled] a", screen);
		Assert.Contains("panel_mulChoice/btnD [button] D", screen);
		screen = app.Run("click btnC", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("img_chosenOption/Text \"C\"", screen);
		Assert.Contains("inputField_self_points [input] \"0\"", screen);
		Assert.Equal(Color.red, app.Find<RawImage>("img_chosenOption").color);
		Assert.Contains("navSelectAlinea/content/a/checkMark/tick", screen);
		Assert.DoesNotContain("navSelectQuestion/content/2/checkMark", screen);

		screen = app.Run("click navSelectAlinea/btnNext", "show");
		Assert.Contains("panel_true_false/btnV [button] True", screen);
		screen = app.Run("click btnV", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("img_chosenOption/Text \"T\"", screen);
		Assert.Contains("inputField_self_points [input] \"5\"", screen);
		Assert.Equal(Color.green, app.Find<RawImage>("img_chosenOption").color);
		Assert.Contains("navSelectQuestion/content/2/checkMark/tick", screen);
		Assert.Contains("slider_progressBar [slider 2]", screen);
		Assert.Equal(6f, app.Find<Slider>("slider_progressBar").maxValue);

		Assert.Equal("C", app.Get("get_resolution_image?iduser=1&idalinea=2&what_todo=MULTIPLECHOICE"));
		Assert.Equal("0", (string)Alinea(app, "1", "1", "2")["auto_evaluation"]);
		Assert.Equal("5", (string)Alinea(app, "1", "1", "3")["auto_evaluation"]);

		// A chosen option that cannot be fetched back leaves the strips usable.
		app.StopServer();
		Assert.Contains("navSelectAlinea/content/b [button] b", app.Run("click navSelectAlinea/content/a", "show"));
	}

	// A written answer, then the self-evaluation; empty points give the warning, points
	// above the sub-question's are cut down to them.
	[Fact]
	public void Answer_WrittenAnswerThenSelfPointsWithTheEmptyPointsWarning()
	{
		using App app = Open("1");
		string screen = app.Run("click navSelectQuestion/content/3", "click btn_writeAnswer", "show");
		Assert.Contains("panel_writeAnswer/labelTitle_writeAnswer \"Written answer\"", screen);
		screen = app.Run("type IF_writeAnswer -3 + 5 = 2", "click btn_submitWriteAnswer", "show");
		Assert.Contains("textResponse \"-3 + 5 = 2\"", screen);
		Assert.Contains("inputField_points [input] \"\"", screen);

		screen = app.Run("click btn_submit_points_mulchoice", "show");
		Assert.Contains("panelWarningPoints/txt_pointsConfirmation \"You gave no points. Send 0 points?\"", screen);
		Assert.DoesNotContain("btn_submit_points_mulchoice", screen);
		Assert.Contains("inputField_points [input] \"\"", app.Run("click btn_cancelPoints", "type inputField_points seven", "show"));
		Assert.Empty(Engine.errors);
		screen = app.Run("type inputField_points 25", "show");
		Assert.Contains("inputField_points [input] \"10\"", screen);
		screen = app.Run("click btn_submit_points_mulchoice", "show");
		Assert.Contains("inputField_self_points [input] \"10\"", screen);
		Assert.Contains("slider_progressBar [slider 1]", screen);

		JSONNode saved = Alinea(app, "1", "1", "4");
		Assert.Equal("true", (string)saved["already_answered"]);
		Assert.Equal("10", (string)saved["auto_evaluation"]);
		Assert.Equal("-3 + 5 = 2", WWW.UnEscapeURL(app.Get("get_resolution_image?iduser=1&idalinea=4&what_todo=OPENANSWER")));
	}

	// A worksheet with no questions shows its message and no answer or points panels.
	[Fact]
	public void Answer_AnEmptyWorksheetShowsOnlyItsMessage()
	{
		using App app = Open("13");
		string screen = app.Run("show");
		Assert.Contains("emptyWS_Msg \"This worksheet has no questions yet.\"", screen);
		Assert.DoesNotContain("panelAssessment", screen);
		Assert.DoesNotContain("panelPeerAssessment", screen);
		Assert.DoesNotContain("navSelectAnswer", screen);
	}

	// The file dialog; a file over the teacher's limit is refused, a PDF is sent and shown.
	[Fact]
	public void Answer_FileOverTheLimitIsRefusedAndAPdfIsSentAndShownBack()
	{
		using App app = Open("1");
		string big = Path.Combine(app.Data, "big.pdf"), pdf = Path.Combine(app.Data, "answer.pdf");
		File.WriteAllBytes(big, new byte[10_000_001]);
		File.WriteAllBytes(pdf, System.Text.Encoding.ASCII.GetBytes("%PDF-1.4\n%%EOF\n"));
		app.Run("click navSelectQuestion/content/3", "click navSelectAlinea/content/b", "click btn_pdfAnswer", "click btn_selectFile");
		string screen = app.Run("files " + big, "show");
		Assert.Contains("confirmMsg \"The file is too big. Limit: 10Mb\"", screen);
		Assert.Contains("uploadFileSelector/KO", screen);
		Assert.DoesNotContain("btn_submitUpload", screen);

		screen = app.Run("click btnConfirm", "click btn_selectFile", "files " + pdf, "show");
		Assert.Contains("filePath [input] \"answer.pdf\"", screen);
		screen = app.Run("click btn_submitUpload", "wait 0.1", "show");
		Assert.Contains("panel_leftPDF/leftPDFViewer [pdf 15 bytes]", screen);
		Assert.Contains("btn_submit_points_mulchoice", screen);
		Assert.Contains("BigPDFViewer [pdf 15 bytes]", app.Run("click btn_expandPDF", "show"));
		Assert.Equal("true", (string)Alinea(app, "1", "1", "5")["already_answered"]);
	}

	// One photo when the subject allows one (take, retake, confirm), sent and shown back.
	[Fact]
	public void Answer_OnePhotoFromTheCamera()
	{
		using App app = Open("1");
		app.Run("click navSelectQuestion/content/4", "click btn_camera_show");
		string screen = app.Show();
		Assert.Contains("[camera]", screen);
		Assert.Contains("btn_TakeFotoSingle", screen);
		Assert.DoesNotContain("navSelectFotos", screen);
		screen = app.Run("click btn_TakeFotoSingle", "show");
		Assert.Contains("panel_OkCancelSingleFoto/btn_okFoto", screen);
		app.Run("click btn_cancelFoto", "click btn_TakeFotoSingle", "click btn_okFoto");
		screen = app.Show();
		Assert.Contains("[play_questions]", screen);
		Assert.Contains("img_left_side [image 1080x1920]", screen);
		Assert.DoesNotContain("navSelectAnswer", screen);
		screen = app.Run("type inputField_points 7", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("navSelectAlinea/content/a/checkMark/tick", screen);
		Assert.Contains("inputField_self_points [input] \"7\"", screen);
		Assert.Equal("7", (string)Alinea(app, "1", "1", "6")["auto_evaluation"]);
	}

	// Several photos where subject and teacher allow them (4): add up to the limit, preview,
	// delete, confirm; sent and shown one by one in the answer strip.
	[Fact]
	public void Answer_SeveralPhotosUpToTheLimitShownOneByOne()
	{
		using App app = Open("10", year: 1);
		app.Run("click navSelectQuestion/content/2", "click btn_camera_show");
		for (int i = 0; i < 4; i++)
		{
			app.Run("click btn_TakeFotoMulti", "click btn_okFotoMulti");
		}
		string screen = app.Show();
		Assert.Equal(4, app.Find<NavSelector>("navSelectFotos").count());
		Assert.DoesNotContain("btn_TakeFotoMulti", screen);
		Assert.Contains("btn_DeleteFoto", screen);
		screen = app.Run("click navSelectFotos/content/1", "click btn_DeleteFoto", "show");
		Assert.Equal(4, app.Find<NavSelector>("navSelectFotos").count());
		Assert.Equal(3, app.Find<NavSelector>("navSelectFotos").getFotos().Count);
		Assert.Contains("btn_TakeFotoMulti", screen);

		screen = app.Run("click btn_ConfirmMultiAnswer", "show");
		Assert.Contains("[play_questions]", screen);
		Assert.Contains("navSelectAnswer/content/3 [button] 3", screen);
		Assert.Contains("img_left_side [image 1080x1920]", app.Run("click navSelectAnswer/content/3", "show"));
		Assert.Equal("3", (string)Alinea(app, "10", "1", "22")["number_images_resolution"]);
	}

	// The voice answer: recorded and sent by VoiceRecorder, then play_questions marks the
	// same sub-question answered and plays it back.
	[Fact]
	public void Answer_VoiceIsRecordedSentAndPlayedBack()
	{
		using App app = Open("1");
		app.Run("click navSelectQuestion/content/4", "click navSelectAlinea/content/b", "click btn_voice_show");
		string screen = app.Show();
		Assert.Contains("btnSend [button, disabled]", screen);
		screen = app.Run("click btnRecord", "wait 2", "click btnStop", "show");
		Assert.Contains("txtStatus \"0:02\"", screen);
		screen = app.Run("click btnSend", "show");
		Assert.Contains("[play_questions]", screen);
		Assert.Contains("AudioPlayer/playbut", screen);
		Assert.Contains("idalinea=7&", app.Find<AudioController>("Canvas").audioPath);
		Assert.Contains("slider_progressBar [slider 1]", screen);
		screen = app.Run("type inputField_points 8", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("navSelectAlinea/content/b [button, disabled] b", screen);
		Assert.Contains("navSelectAlinea/content/b/checkMark/tick", screen);
		Assert.Equal("8", (string)Alinea(app, "1", "1", "7")["auto_evaluation"]);
		Assert.Equal("", (string)Alinea(app, "1", "1", "6")["auto_evaluation"]);

		// Offline (the worksheet as choose_worksheet leaves it) the answer plays from its downloaded file.
		PlayerPrefs.SetString("QuestionsOffline", app.Get("get_questions?idworksheet=1&iduser=1"));
		Open("1", app: app);
		app.Run("click navSelectQuestion/content/4", "click navSelectAlinea/content/b");
		Assert.EndsWith(Path.Combine("worksheet_1", "answer_7"), app.Find<AudioController>("Canvas").audioPath);
	}

	// The videos, zoom, expand and shrink, the instructions toggle, the worksheet's PDF and
	// home back to the screen it came from.
	[Fact]
	public void Answer_VideosZoomExpandInstructionsPdfAndHome()
	{
		using App app = Open("1");
		Assert.Contains("panel_videoPlayer/btn_closeVideo", app.Run("click btn_conciseVideo", "show"));
		Assert.DoesNotContain("panel_videoPlayer", app.Run("click btn_closeVideo", "show"));
		Transform content = app.Player.Find("scrollView_img_center/Content").transform;
		app.Run("click btn_zoomIn_center", "scroll scrollView_img_center 10");
		Assert.True(content.localScale.x > 1.1f);
		Assert.Contains("img_left_side_Big [image 480x360]", app.Run("click btn_expandCenterImage", "show"));
		Assert.DoesNotContain("left_side_Big_panel", app.Run("click btn_shrinkImage", "show"));

		string screen = app.Run("click navSelectQuestion/content/2", "click btnB", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("inputField_self_points [input] \"10\"", screen);
		Assert.Contains("img_right_side [image 480x360]", screen);
		screen = app.Run("click navSelectQuestion/content/3", "click btn_writeAnswer", "type IF_writeAnswer x", "click btn_submitWriteAnswer", "show");
		Assert.Contains("btn_imgShow_instr_ques [button] Show question", screen);
		Assert.Contains("rightPDFViewer [pdf", screen);
		Assert.Contains("btn_imgShow_instr_ques [button] Show instructions", app.Run("click btn_imgShow_instr_ques", "show"));

		Assert.DoesNotContain("btn_viewPDF", screen);
		PlayerPrefs.SetString("prevScene", "geocaching");
		Assert.Equal("geocaching\n", app.Run("type inputField_points 1", "click btn_submit_points_mulchoice", "click btnHome", "scene"));

		Open("3", app: app);
		Assert.Contains("linkPDFViewer [pdf", app.Run("click btn_viewPDF", "show"));
		// the same PDF asked by both of the scene's PDF managers at once reaches both
		string url = PlayerPrefs.GetString("url_main_address") + "get_worksheet_pdf_file?id_worksheet=3&twice";
		byte[][] got = new byte[2][];
		PDFManager[] managers = app.Player.Find("Canvas").GetComponents<PDFManager>();
		managers[0].getPDF(url, pdf => got[0] = pdf);
		managers[1].getPDF(url, pdf => got[1] = pdf);
		app.Run("wait 0.1");
		Assert.All(got, pdf => Assert.NotEmpty(pdf));
		Assert.DoesNotContain("linkPDFViewer", app.Run("click btnHome", "show"));
		Assert.Equal("choose_worksheet\n", app.Run("click btnHome", "scene"));
	}

	// Another student's answers, given points that the server stores for them.
	[Fact]
	public void EvaluateOthers_GivesPointsThatTheServerStores()
	{
		using App app = Open("1", peer: true);
		string screen = app.Show();
		Assert.Contains("textResponse \"-3+5=2 because we walk 5 steps right from -3.\"", screen);
		Assert.Contains("navSelectQuestion/content/3 [button, disabled] 3", screen);
		Assert.DoesNotContain("navSelectQuestion/content/2", screen);
		Assert.Contains("panelWarningPoints", app.Run("click btn_submit_points_mulchoice", "show"));
		screen = app.Run("click btn_cancelPoints", "type inputField_points 6", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("navSelectAlinea/content/a/checkMark/tick", screen);
		Assert.Contains("slider_progressBar [slider 1]", screen);

		JSONNode bruno = Alinea(app, "1", "2", "4");
		Assert.Equal("6", (string)bruno["peer_evaluation"]);
		Assert.Equal("true", (string)bruno["peer_evaluated"]);
		Assert.Equal("1", (string)bruno["id_user_evaluator"]);
	}

	// After the last sub-question the rating panel opens; no stars warns, stars and a
	// comment are sent.
	[Fact]
	public void Rate_AfterTheLastSubQuestionWarnsWithoutStarsThenSendsStarsAndComment()
	{
		using App app = Open("9");
		app.Run(Photo);
		string screen = app.Run("type inputField_points 9", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("panel_rateStars/rate_frame/txt_rate_worksheet \"Rate this worksheet\"", screen);
		Assert.DoesNotContain("panel_navigation", screen);
		Assert.Contains("txt_warningStars", app.Run("click btn_submitStars", "show"));
		Assert.DoesNotContain("txt_warningStars", app.Run("wait 2.1", "show"));
		screen = app.Run("hover star4", "press star4", "leave star4", "type inputField_comment Nice one", "click btn_submitStars", "show");
		Assert.DoesNotContain("panel_rateStars", screen);
		Assert.Contains("panel_navigation", screen);
		string ratings = app.Get("show_worksheet_ratings?id_worksheet=9");
		Assert.Contains("\"user_comment\":\"Nice one\"", ratings);
		Assert.Contains("\"rating\":\"4\"", ratings);
	}

	// The rating is asked only where the level or the subject asks for it: not for a revision
	// worksheet (level 6), nor for a subject without favourites.
	[Fact]
	public void Rate_IsNotAskedForARevisionWorksheetNorWhereTheSubjectHasNoVote()
	{
		using App app = Open("5");
		Assert.DoesNotContain("panel_rateStars", app.Run("click btnA", "click btn_submit_points_mulchoice", "show"));
		Open("12", year: 1, app: app);
		string pdf = Path.Combine(app.Data, "a.pdf");
		File.WriteAllBytes(pdf, new byte[] { 37, 80, 68, 70 });
		string screen = app.Run("click btn_pdfAnswer", "click btn_selectFile", "files " + pdf, "click btn_submitUpload", "wait 0.1",
			"type inputField_points 3", "click btn_submit_points_mulchoice", "show");
		Assert.Contains("inputField_self_points [input] \"3\"", screen);
		Assert.DoesNotContain("panel_rateStars", screen);
	}

	// With the server stopped, an answer that cannot be sent says so and can be tried again.
	[Fact]
	public void AnswerThatCannotBeSent_SaysSoAndIsTriedAgain()
	{
		using App app = Open("7");
		app.Run("click navSelectAlinea/btnNext", "click btn_writeAnswer", "type IF_writeAnswer half of six is three");
		app.StopServer();
		string screen = app.Run("click btn_submitWriteAnswer", "show");
		Assert.Contains("confirmMsg \"Please check your internet connection and try again.\"", screen);
		Assert.DoesNotContain("btn_submitWriteAnswer", screen);
		Assert.Contains("btn_submitWriteAnswer", app.Run("click btnConfirm", "show"));

		app.StartServerAgain();
		screen = app.Run("click btn_submitWriteAnswer", "show");
		Assert.Contains("textResponse \"half of six is three\"", screen);
		Assert.Contains("slider_progressBar [slider 1]", screen);
	}
}
