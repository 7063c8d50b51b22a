// The scene choose_worksheet, built in code (see SceneKit): the worksheet screen with its year,
// chapter and theme dropdowns, the worksheet buttons, the configuration panel (password, subject,
// group, account, logout), the rankings, the chat, the offline mode and the help panel.
// refresh_data is added after the generic fill: its worksheet dropdown stays empty (the worksheets
// are buttons here).
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the worksheet scene entirely in code. Each helper below returns or fills in the objects
/// that Build then hands to the scripts on the canvas.
/// </summary>
public static class WorksheetScene
{
	/// <summary>
	/// Order matters here. Every control must exist before the script fields that point at it are
	/// set. The five prefabs must exist before SceneKit.Fill runs. The language component is added
	/// last, once every text it translates has been created.
	/// </summary>
	public static void Build()
	{
		// The canvas has no parent, so it is the scene's root. Every script of the scene is
		// attached to this one object.
		GameObject canvas = SceneKit.Obj("Canvas", null, typeof(Canvas));
		canvas.AddComponent<appConstants>();
		// choose_worksheet holds most of the references set below, including the panels, inputs,
		// warnings, prefabs and its link to the offline script.
		choose_worksheet choose = canvas.AddComponent<choose_worksheet>();
		DownloadFicha offline = canvas.AddComponent<DownloadFicha>();
		chat chatScript = canvas.AddComponent<chat>();
		canvas.AddComponent<TeacherData>();
		appColors colors = canvas.AddComponent<appColors>();
		colors.background_bottom = SceneKit.Obj("background_bottom", canvas, typeof(RawImage)).GetComponent<RawImage>();
		colors.background_top = SceneKit.Obj("background_top", canvas, typeof(RawImage)).GetComponent<RawImage>();
		// The title is kept in a local only so it can be handed to language.txt_titleMilage at the
		// end.
		Text title = SceneKit.Label("txt_titleMilage", canvas, "MILAGE");

		// The choice of year, chapter and theme, and the worksheets of the theme.
		choose.txt_Choose_Theme_Level = SceneKit.Label("txt_Choose_Theme_Level", canvas, "Choose the theme and the level");
		choose.YearText = SceneKit.Label("YearText", canvas, "Year");
		Dropdown years = SceneKit.Control<Dropdown>("years_dropdown", canvas);
		choose.ChapterText = SceneKit.Label("ChapterText", canvas, "Chapter");
		Dropdown chapters = SceneKit.Control<Dropdown>("chapters_dropdown", canvas);
		choose.ThemeText = SceneKit.Label("ThemeText", canvas, "Theme");
		Dropdown themes = SceneKit.Control<Dropdown>("themes_dropdown", canvas);
		// Each of the two mode buttons gets an imgTrue Image as a child, under the button rather
		// than under the canvas.
		choose.btn_fazerExercicios = SceneKit.Button("btn_fazerExercicios", canvas, "Do exercises", choose, "onClick_btn_fazerExercicios", image: true);
		SceneKit.Obj("imgTrue", choose.btn_fazerExercicios.gameObject, typeof(Image));
		choose.btn_avaliarOutros = SceneKit.Button("btn_avaliarOutros", canvas, "Evaluate others", choose, "onClick_btn_avaliarOutros", image: true);
		SceneKit.Obj("imgTrue", choose.btn_avaliarOutros.gameObject, typeof(Image));
		choose.txtlabelPoints = SceneKit.Label("txtlabelPoints", canvas, "Points");
		// The total-points label is created but no script field is given a reference to it here.
		SceneKit.Label("lbltotalPoints", canvas, string.Empty);
		choose.WorksheetText = SceneKit.Label("WorksheetText", canvas, "Worksheets");
		GameObject worksheets = SceneKit.Obj("worksheets", canvas, typeof(ScrollRect));
		choose.content_worksheet = SceneKit.Obj("content_worksheet", worksheets);
		// The scroll view's content is the RectTransform of content_worksheet, which was created
		// as a child of the worksheets object.
		worksheets.GetComponent<ScrollRect>().content = choose.content_worksheet.GetComponent<RectTransform>();
		// The worksheet button prefab is built once here and is not parented to the canvas.
		// SceneKit.Fill and choose_worksheet receive the same object.
		choose.prefab_worksheet_lvl = WorksheetButton();

		// The bottom bar.
		offline.btnOfflineMode = SceneKit.Button("btnOfflineMode", canvas, "Offline mode", offline, "onClick_OfflineMode", image: true);
		choose.btn_geocaching = SceneKit.Button("btn_geocaching", canvas, "Geocaching", choose, "onClick_btn_geocaching", image: true);
		// The ranking button gets three handlers on one click, added in this order: toggle the
		// ranking panel, add_competition, then call_classifications.
		choose.btnRanking = SceneKit.Button("btnRanking", canvas, "Ranking", choose, "btnActiveOrDisable_PanelRanking", image: true);
		SceneKit.Click(choose.btnRanking, choose, "add_competition");
		SceneKit.Click(choose.btnRanking, choose, "call_classifications");
		// The chat button likewise gets three handlers in a row: destroyPanelChat, then the panel
		// toggle, then BtnGetChat.
		choose.btnChat = SceneKit.Button("btnChat", canvas, "Chat", chatScript, "destroyPanelChat", image: true);
		SceneKit.Click(choose.btnChat, chatScript, "btnActiveOrDisable_PanelChat");
		SceneKit.Click(choose.btnChat, chatScript, "BtnGetChat");
		choose.btnConfiguration = SceneKit.Button("btnConfiguration", canvas, "Settings", choose, "btnActiveOrDisable", image: true);
		// The help script is kept so its labels can be looked up for language near the end of
		// Build.
		toggleInfo help = Help(canvas);

		// The configuration panel and the panels it opens.
		GameObject config = Panel("PanelConfiguration", canvas);
		choose.PanelConfiguration = config;
		// These configuration buttons are kept in locals only so that SceneKit.Caption can pass
		// their texts to language.
		Button account = SceneKit.Button("btnAccount", config, "Edit the account", choose, "LoadSceneRegisto", image: true);
		Button changePassword = SceneKit.Button("btnChangePassword", config, "Change the password", choose, "btnActiveOrDisable_PanelChangePassword", image: true);
		Button joinSubject = SceneKit.Button("btnJoinSubject", config, "Join a subject", choose, "btnActiveOrDisable_panelSubject", image: true);
		SceneKit.Click(joinSubject, choose, "get_Subject_onClick");
		Button joinGroup = SceneKit.Button("btnJoinGroup", config, "Join a group", choose, "btnActiveOrDisable_panelGroup", image: true);
		Button logout = SceneKit.Button("btnLogout", config, "Log out", choose, "logout", image: true);
		Button quit = SceneKit.Button("btnQuit", config, "Exit", choose, "onClick_Exit", image: true);

		// The password panel is a child of the configuration panel. It can only show while that
		// panel is active, even after its own SetActive(true).
		GameObject password = Panel("PanelChangePassword", config);
		choose.PanelChangePassword = password;
		choose.actualPassword = SceneKit.Input("actualPassword", password, "Current password");
		choose.newPassword = SceneKit.Input("newPassword", password, "New password");
		choose.repeatPassword = SceneKit.Input("repeatPassword", password, "Repeat the new password");
		Button submitPassword = SceneKit.Button("btnSubmitNewPassword", password, "Change", choose, "SubmitNewPassword", image: true);
		// The warning text is a child of the warning box, so hiding the box also hides the text.
		choose.imgWarningAbout = SceneKit.Obj("imgWarningAbout", password, typeof(RawImage)).GetComponent<RawImage>();
		choose.txtWarningAbout = SceneKit.Label("txtWarningAbout", choose.imgWarningAbout.gameObject, string.Empty);
		// Unlike the subject and group warnings built by Warning, these two marks are not
		// deactivated here.
		choose.warningTrue = SceneKit.Obj("warningTrue", password, typeof(Image)).GetComponent<Image>();
		choose.warningFalse = SceneKit.Obj("warningFalse", password, typeof(Image)).GetComponent<Image>();
		choose.txtWarning = SceneKit.Label("txtWarning", password, string.Empty);

		GameObject subject = Panel("Panel_joinSubject", config);
		choose.Panel_joinSubject = subject;
		Text subjectTitle = SceneKit.Label("title_joinSubject", subject, "Subject");
		choose.Dropdown_subject = SceneKit.Control<Dropdown>("Dropdown_subject", subject);
		SceneKit.On(choose.Dropdown_subject.onValueChanged, choose, "onChange_DropdownSubject");
		Button addSubject = SceneKit.Button("btnAddSubject", subject, "Add", choose, "onClick_addSubject", image: true);
		// The out parameters write the warning's four parts straight into choose_worksheet's
		// fields, with names suffixed by Subject.
		Warning(subject, "Subject", out choose.imgWarningSubject, out choose.warningTrueSubject, out choose.warningFalseSubject, out choose.txtWarningSubject);

		GameObject group = Panel("Panel_joinGroup", config);
		choose.Panel_joinGroup = group;
		Text groupLabel = SceneKit.Label("txt_iFieldGroup", group, "Group code");
		choose.InputField_group = SceneKit.Input("InputField_group", group, "Group code");
		SceneKit.On(choose.InputField_group.onValueChanged, choose, "onChange_InputField_group");
		Button addGroup = SceneKit.Button("btnAddGroup", group, "Add", choose, "onClick_addGroup", image: true);
		// Same as the subject warning, with the suffix Group, for example imgWarningGroup and
		// txtWarningGroup.
		Warning(group, "Group", out choose.imgWarningGroup, out choose.warningTrueGroup, out choose.warningFalseGroup, out choose.txtWarningGroup);

		// The rankings: school, country, world and the subject's competition.
		GameObject ranking = Panel("PanelRanking", canvas);
		choose.PanelRanking = ranking;
		Text rankingTitle = SceneKit.Label("txt_ranking", ranking, "Ranking");
		Text top = SceneKit.Label("txt_listScore_name", ranking, "Top");
		// The option order fixes the indexes: School is 0, Country is 1, World is 2.
		choose.DropdownClassifications = Dropdown("DropdownClassifications", ranking, "School", "Country", "World");
		SceneKit.On(choose.DropdownClassifications.onValueChanged, choose, "panel_ranking");
		Text rankPoints = SceneKit.Label("txt_rankPoints", ranking, "Points");
		GameObject rankingList = SceneKit.Obj("ranking", ranking, typeof(ScrollRect));
		choose.content_ranking = SceneKit.Obj("content_ranking", rankingList);
		rankingList.GetComponent<ScrollRect>().content = choose.content_ranking.GetComponent<RectTransform>();
		// The close button calls the same toggle as btnRanking.
		SceneKit.Button("btnCloseRanking", ranking, "Close", choose, "btnActiveOrDisable_PanelRanking", image: true);
		choose.prefab_panel_jogador = RankingRow();

		// The chat receives the year dropdown and stores it as Dropdown_year. It also builds the
		// three chat prefabs that Fill needs two lines below.
		Chat(canvas, chatScript, years);
		// One confirmation dialog is shared: choose_worksheet and DownloadFicha get the same
		// script.
		choose.confirmScript = offline.confirmScript = SceneKit.Confirmation(canvas);
		offline.progressScript = SceneKit.Progress("progress", canvas, image: true);
		SceneKit.Loading(canvas);
		choose.OfflineScript = offline;
		SceneKit.Fill(canvas, choose.prefab_worksheet_lvl, choose.prefab_panel_jogador, chatScript.prefabChatMsg, chatScript.prefabchatDate, chatScript.prefabchatNickname);

		refresh_data data = canvas.AddComponent<refresh_data>();
		data.years_dropdown = years;
		data.chapters_dropdown = chapters;
		data.themes_dropdown = themes;
		// Each of the three dropdowns tells refresh_data when its value changes, through a method
		// for that dropdown.
		SceneKit.On(years.onValueChanged, data, "my_years_dropdown_changed");
		SceneKit.On(chapters.onValueChanged, data, "my_chapters_dropdown_changed");
		SceneKit.On(themes.onValueChanged, data, "my_themes_dropdown_changed");
		data.btnChat = choose.btnChat;
		// refresh_data gets the same button objects that choose_worksheet already holds.
		data.btnSelf = choose.btn_fazerExercicios;
		data.btnPeer = choose.btn_avaliarOutros;
		// The scripts only show and hide the dashboard button; nothing handles a tap on it.
		data.btnDashboard = SceneKit.Control<Button>("btnDashboard", Panel("dashboard", canvas));

		// Every text handed to language below already exists, because each was created earlier in
		// Build.
		language lang = canvas.AddComponent<language>();
		lang.txt_titleMilage = title;
		lang.txt_scene_info = choose.txt_Choose_Theme_Level;
		lang.txt_year = choose.YearText;
		lang.txt_chapter = choose.ChapterText;
		lang.txt_theme = choose.ThemeText;
		lang.txt_worksheet = choose.WorksheetText;
		// SceneKit.Caption is used for each button, giving language that button's caption text.
		lang.txt_btn_fazerExercicios = SceneKit.Caption(choose.btn_fazerExercicios);
		lang.txt_btn_avaliarOutros = SceneKit.Caption(choose.btn_avaliarOutros);
		lang.txt_currentUser_points = choose.txtlabelPoints;
		lang.txt_btn_geocaching = SceneKit.Caption(choose.btn_geocaching);
		lang.txt_btnConta = SceneKit.Caption(account);
		lang.txt_btnChangePassword = SceneKit.Caption(changePassword);
		lang.txt_btn_joinSubject = SceneKit.Caption(joinSubject);
		lang.txt_btn_join_group = SceneKit.Caption(joinGroup);
		lang.txt_logout = SceneKit.Caption(logout);
		lang.txt_quit = SceneKit.Caption(quit);
		// InputField.placeholder is a Graphic. The cast to Text throws if SceneKit.Input ever
		// gives a placeholder of another type.
		lang.txt_actualPassword = (Text)choose.actualPassword.placeholder;
		lang.txt_newPassword = (Text)choose.newPassword.placeholder;
		lang.txt_repeatPassword = (Text)choose.repeatPassword.placeholder;
		lang.txt_btnSubmitNewPassword = SceneKit.Caption(submitPassword);
		lang.title_joinSubject = subjectTitle;
		lang.txt_btn_addSubject = SceneKit.Caption(addSubject);
		lang.txt_iFieldGroup = groupLabel;
		lang.txt_pHolder_iFieldGroup = (Text)choose.InputField_group.placeholder;
		lang.txt_btn_addGroup = SceneKit.Caption(addGroup);
		lang.txt_ranking = rankingTitle;
		lang.txt_listScore_name = top;
		lang.txt_rankPoints = rankPoints;
		lang.dropdownClassifications = choose.DropdownClassifications;
		// WorksheetButton adds the label first (child 0), then the info notice (child 1), then the
		// blocked mark (child 2). GetChild(1) is therefore the notice. The true argument lets
		// GetComponentInChildren reach its Text even though the notice is inactive.
		lang.txt_blocked_geocaching = choose.prefab_worksheet_lvl.transform.GetChild(1).GetComponentInChildren<Text>(true);
		// These help labels have no field on toggleInfo, so they are found by name under the help
		// object.
		lang.txt_help_worksheet_levels = Find<Text>(help, "txt_help_worksheet_levels");
		lang.txt_help_game_rules = Find<Text>(help, "txt_help_game_rules");
		lang.txt_difficulty_beginner = Find<Text>(help, "txt_difficulty_beginner");
		lang.txt_difficulty_intermediate = Find<Text>(help, "txt_difficulty_intermediate");
		lang.txt_difficulty_advanced = Find<Text>(help, "txt_difficulty_advanced");
		// These three labels are read from the fields that Help set on toggleInfo.
		lang.txt_difficulty_exams = help.lblExamsAjuda;
		lang.txt_difficulty_geocache = help.lblGeoCacheAjuda;
		lang.txt_difficulty_revision = help.lblRepeatAjuda;
		lang.dropdownChat = chatScript.DropdownChat;
		lang.txt_btn_sendChat = SceneKit.Caption(chatScript.btnSendChat);
		lang.txt_inputField_message = (Text)chatScript.InputFieldMessage.placeholder;
		lang.txt_btn_oldMsg = SceneKit.Caption(chatScript.btnOldMsgs);
	}

	// The worksheet button: its label, the notice shown on hover over a blocked one (child 1) and
	// the blocked mark (child 2), both hidden until the worksheet is blocked.
	static GameObject WorksheetButton()
	{
		GameObject go = Engine.Prefab("prefab_worksheet_lvl");
		go.AddComponent<Image>();
		go.AddComponent<Button>();
		SceneKit.Label("Text", go, string.Empty);
		GameObject notice = SceneKit.Obj("info", go, typeof(Image));
		SceneKit.Label("txt_blocked_geocaching", notice, "Blocked: find it on the geocaching map.");
		notice.SetActive(false);
		RawImage blocked = SceneKit.Obj("blocked", go, typeof(RawImage)).GetComponent<RawImage>();
		// The blocked mark gets a new 16 by 16 texture before it is hidden.
		blocked.texture = new Texture2D(16, 16);
		blocked.gameObject.SetActive(false);
		// chooseWS_toggleInfo is given the button object itself as its prefab_worksheet_lvl.
		go.AddComponent<chooseWS_toggleInfo>().prefab_worksheet_lvl = go;
		return go;
	}

	static GameObject RankingRow()
	{
		// Each ranking row has three empty labels named txtRank, txtNickName and txtPoints, in
		// that order.
		GameObject go = Engine.Prefab("prefab_panel_jogador");
		SceneKit.Label("txtRank", go, string.Empty);
		SceneKit.Label("txtNickName", go, string.Empty);
		SceneKit.Label("txtPoints", go, string.Empty);
		return go;
	}

	// The help panel: a button opens it over its blocker, a tap on the blocker closes it; the
	// levels the teacher does not use are hidden by toggleInfo.
	static toggleInfo Help(GameObject canvas)
	{
		// The help root is made with Obj, not Panel, so it stays active and its Help button is
		// visible. Only the blocker and the help panel are handed to toggleInfo to show and hide.
		GameObject go = SceneKit.Obj("Help", canvas);
		toggleInfo help = go.AddComponent<toggleInfo>();
		SceneKit.Button("btnHelp", go, "Help", help, "OnClick_btn_trigger", image: true);
		// The blocker gets both an Image and a Button, so the whole blocker can receive the tap
		// that closes the help.
		help.panel_blocker = SceneKit.Obj("panel_blocker", go, typeof(Image), typeof(Button));
		SceneKit.Click(help.panel_blocker.GetComponent<Button>(), help, "OnClick_btn_blocker");
		GameObject panel = help.panel_ajuda = SceneKit.Obj("panel_ajuda", go, typeof(Image));
		SceneKit.Label("txt_help_worksheet_levels", panel, "Worksheet levels");
		SceneKit.Label("txt_difficulty_beginner", panel, "Beginner");
		SceneKit.Label("txt_difficulty_intermediate", panel, "Intermediate");
		SceneKit.Label("txt_difficulty_advanced", panel, "Advanced");
		// The exams icon is stored as its Image component. The geocaching and revision icons are
		// stored as GameObjects.
		help.iconExamsAjuda = SceneKit.Obj("iconExamsAjuda", panel, typeof(Image)).GetComponent<Image>();
		help.lblExamsAjuda = SceneKit.Label("lblExamsAjuda", panel, "Exams");
		help.iconGeoCacheAjuda = SceneKit.Obj("iconGeoCacheAjuda", panel, typeof(Image));
		help.lblGeoCacheAjuda = SceneKit.Label("lblGeoCacheAjuda", panel, "Geocaching");
		help.iconRepeatAjuda = SceneKit.Obj("iconRepeatAjuda", panel, typeof(Image));
		help.lblRepeatAjuda = SceneKit.Label("lblRepeatAjuda", panel, "Revision");
		SceneKit.Label("txt_help_game_rules", panel, "Game rules");
		return help;
	}

	// The chat panel: the chat's scope, its messages (the older-messages button first), the new
	// message and its send button, which can be pressed only with text; its close button also
	// stops the chat's periodic reload.
	static void Chat(GameObject canvas, chat script, Dropdown years)
	{
		// Panel creates the chat panel inactive, so it appears only when the chat button toggles
		// it.
		GameObject panel = Panel("PanelChat", canvas);
		script.PanelChat = panel;
		script.Dropdown_year = years;
		script.txtChatInfo = SceneKit.Label("txtChatInfo", panel, string.Empty);
		script.DropdownChat = Dropdown("DropdownChat", panel, "Teacher", "Group");
		// When the chat scope changes, the shown messages are destroyed and then fetched again for
		// the new scope.
		SceneKit.On(script.DropdownChat.onValueChanged, script, "destroyPanelChat");
		SceneKit.On(script.DropdownChat.onValueChanged, script, "BtnGetChat");
		GameObject view = SceneKit.Obj("ScrollbarChat", panel, typeof(ScrollRect));
		ScrollRect scroll = script.ScrollbarChat = view.GetComponent<ScrollRect>();
		script.content_chat = SceneKit.Obj("content_chat", view);
		scroll.content = script.content_chat.GetComponent<RectTransform>();
		// The scrollbar is created under the view and set as the ScrollRect's vertical scrollbar.
		scroll.verticalScrollbar = SceneKit.Obj("Scrollbar", view, typeof(Scrollbar)).GetComponent<Scrollbar>();
		SceneKit.On(scroll.onValueChanged, script, "ScroolViewChatOnValueChange");
		// The older-messages button lives inside content_chat, so it scrolls with the messages. It
		// starts hidden.
		script.btnOldMsgs = SceneKit.Button("btnOldMsgs", script.content_chat, "Older messages", script, "MsgsGetMore", image: true);
		script.btnOldMsgs.gameObject.SetActive(false);
		script.InputFieldMessage = SceneKit.Input("InputFieldMessage", panel, "Message");
		SceneKit.On(script.InputFieldMessage.onValueChanged, script, "onValueChange_inputFieldMessage");
		script.btnSendChat = SceneKit.Button("btnSendChat", panel, "Send", script, "btn_sendMessage", image: true);
		script.btnSendChat.interactable = false;
		Button close = SceneKit.Button("btnCloseChat", panel, "Close", script, "btnActiveOrDisable_PanelChat", image: true);
		// The second handler calls MonoBehaviour.CancelInvoke on the chat script itself.
		SceneKit.Click(close, script, "CancelInvoke");
		script.btnChat = Find<Button>(canvas, "btnChat");

		script.prefabChatMsg = Engine.Prefab("prefabChatMsg");
		script.prefabChatMsg.AddComponent<Image>();
		SceneKit.Label("txtChatMsg", script.prefabChatMsg, string.Empty);
		script.prefabchatDate = Engine.Prefab("prefabchatDate");
		SceneKit.Label("chatDate", script.prefabchatDate, string.Empty);
		script.prefabchatNickname = Engine.Prefab("prefabchatNickname");
		SceneKit.Label("chatName", script.prefabchatNickname, string.Empty);
	}

	// A warning of the subject or group panel: its box, icons and text, hidden until a warning.
	static void Warning(GameObject parent, string of, out RawImage box, out Image ok, out Image fail, out Text text)
	{
		// The suffix goes into every name. For example, "Subject" gives imgWarningSubject,
		// warningTrueSubject, warningFalseSubject and txtWarningSubject.
		box = SceneKit.Obj("imgWarning" + of, parent, typeof(RawImage)).GetComponent<RawImage>();
		ok = SceneKit.Obj("warningTrue" + of, parent, typeof(Image)).GetComponent<Image>();
		fail = SceneKit.Obj("warningFalse" + of, parent, typeof(Image)).GetComponent<Image>();
		text = SceneKit.Label("txtWarning" + of, parent, string.Empty);
		box.gameObject.SetActive(false);
		ok.gameObject.SetActive(false);
		fail.gameObject.SetActive(false);
		text.gameObject.SetActive(false);
	}

	// A panel, hidden until its button opens it.
	static GameObject Panel(string name, GameObject parent)
	{
		GameObject go = SceneKit.Obj(name, parent, typeof(Image));
		// Deactivating the panel also keeps every object later created under it inactive in the
		// hierarchy.
		go.SetActive(false);
		return go;
	}

	static Dropdown Dropdown(string name, GameObject parent, params string[] options)
	{
		// The options are added after whatever SceneKit.Control sets up. RefreshShownValue then
		// updates the caption: at value 0, the ranking dropdown shows School.
		Dropdown dropdown = SceneKit.Control<Dropdown>(name, parent);
		foreach (string option in options)
		{
			dropdown.options.Add(new Dropdown.OptionData(option));
		}
		dropdown.RefreshShownValue();
		return dropdown;
	}

	/// <summary>
	/// This overload searches under a component's GameObject, as it does for the help script.
	/// GetComponent gives null if the named object lacks a T.
	/// </summary>
	static T Find<T>(Component root, string name) where T : Component
	{
		return SceneKit.Find(name, root.gameObject).GetComponent<T>();
	}

	/// <summary>
	/// This overload is the same search starting from a GameObject, as used for the canvas in Chat.
	/// </summary>
	static T Find<T>(GameObject root, string name) where T : Component
	{
		return SceneKit.Find(name, root).GetComponent<T>();
	}
}
