// The scenes splash, login, registration and aderir_disciplina_ou_grupo, built in code (see SceneKit).
using System;
using EnhancedUI.EnhancedScroller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the sign-in scenes in code. Each builder makes a Canvas with its scripts and backgrounds
/// through Root. It then lays out panels, inputs and buttons with SceneKit, wiring each control by
/// method name to the script that handles it, and stores the parts in the scripts' fields. Only
/// after these explicit assignments does it call SceneKit.Fill, so Fill creates or finds only the
/// serialized fields still null. Last, it adds language components and points their fields at the
/// captions, placeholders and labels made earlier. Root, Warning, ConnectionBlocker, List, Cell and
/// PrivacyPanel are the shared builders the scene methods call.
/// </summary>
public static class SignInScenes
{
	public static void Splash()
	{
		GameObject canvas = Root(typeof(splashScreen), typeof(appConstants));
		splashScreen splash = canvas.GetComponent<splashScreen>();
		splash.selnenixLogo = SceneKit.Obj("selnenixLogo", canvas, typeof(RawImage)).GetComponent<RawImage>();
		// The logo object starts inactive, so it is not shown until a script activates it.
		splash.selnenixLogo.gameObject.SetActive(false);
		GameObject gps = SceneKit.Obj("panelValidateGPSPermission", canvas, typeof(Image));
		splash.panelValidateGPSPermission = gps;
		// The message Text is kept only in a local, because language at the end is its sole holder
		// here.
		Text gpsMsg = SceneKit.Label("txt_gpsValidationMsg", gps, "Please turn on the location service.");
		// The retry button is wired to splashScreen but not stored on it; only its caption is
		// used, by language.
		Button retry = SceneKit.Button("btn_gpsRetry", gps, "Continue", splash, "onClick_GPSRetry");
		splash.btn_gpsClose = SceneKit.Button("btn_gpsClose", gps, "Exit", splash, "onClick_GPSClose");
		SceneKit.Loading(canvas);
		// Fill runs after the explicit assignments, so selnenixLogo, panelValidateGPSPermission
		// and btn_gpsClose are non-null and skipped. Only the remaining null object fields of
		// splashScreen, appConstants and appColors are looked up by name under the canvas or made
		// as new children.
		SceneKit.Fill(canvas);
		// language is added after Fill. Fill skips language components in any case, so every label
		// it needs is set by hand below and any label of other scenes stays empty.
		language lang = canvas.AddComponent<language>();
		lang.txt_btn_gpsRetry = SceneKit.Caption(retry);
		lang.txt_btn_gpsClose = SceneKit.Caption(splash.btn_gpsClose);
		lang.txt_gpsValidationMsg = gpsMsg;
	}

	public static void Login()
	{
		GameObject canvas = Root(typeof(login), typeof(appConstants));
		login script = canvas.GetComponent<login>();
		// Plain strings are set directly, because Fill handles only GameObject and Component
		// fields.
		script.txt_confirm_internet = "No connection to the server. Please check your internet connection.";
		script.txt_ok = "OK";

		// One InputField goes into both fields, so reads through either name see the same control.
		script.t_InputField_email = script.email = SceneKit.Input("t_InputField_email", canvas, "E-mail");
		// A persistent listener calls login.onChange_inputField_email by name on each edit.
		// Renaming that method breaks the wiring without a compile error.
		SceneKit.On(script.t_InputField_email.onValueChanged, script, "onChange_inputField_email");
		script.t_InputField_password = script.password = SceneKit.Input("t_InputField_password", canvas, "Password");
		script.t_Button_entrar = SceneKit.Button("t_Button_entrar", canvas, "Sign in", script, "OnClickLogin");
		script.t_btn_registar = SceneKit.Button("t_btn_registar", canvas, "Register", script, "registration_onClick");
		// This is a bare Control rather than SceneKit.Button, since its click goes to the forgot
		// panel, which does not exist yet; it is wired further down.
		Button recover = SceneKit.Control<Button>("btn_recoverPassword", canvas);
		SceneKit.Caption(recover).text = "Forgot your password?";
		Button exit = SceneKit.Button("btn_exit", canvas, "Exit", script, "close_app");

		// Validation of the e-mail by the code that was mailed.
		GameObject validate = SceneKit.Obj("panelValidateAccount", canvas, typeof(Image));
		script.panelValidateAccount = validate;
		script.txtValidateEmail = SceneKit.Label("txtValidateEmail", validate, "Enter the code that was sent to your e-mail.");
		script.inputFieldValidateCode = script.InputFieldValidateCode = SceneKit.Input("InputFieldValidateCode", validate, "Code");
		SceneKit.On(script.inputFieldValidateCode.onValueChanged, script, "onChange_inputFieldValidate");
		script.btnValidateAccount = SceneKit.Button("btnValidateAccount", validate, "Validate", script, "onClick_btn_validateCode");
		script.btnForgotValidateCode = SceneKit.Button("btnForgotValidateCode", validate, "Send the code again", script, "onClick_btn_sendValidateCode");

		// Password recovery, opened and closed by its buttons.
		GameObject forgot = SceneKit.Obj("panelforgotPassword", canvas, typeof(Image));
		script.panelforgotPassword = forgot;
		// The persistent listener calls GameObject.SetActive on the panel with the bool argument
		// true, opening it; cancel below passes false to close it.
		SceneKit.Click(recover, forgot, "SetActive", true);
		Text forgotTitle = SceneKit.Label("txt_recoverPassword_title", forgot, "Recover your password");
		script.if_email = SceneKit.Input("if_email", forgot, "E-mail");
		// The send button is kept in a local only for its caption in language.
		Button send = SceneKit.Button("Button_sendMail", forgot, "Send", script, "onClick_btn_sendPassword");
		Button cancel = SceneKit.Control<Button>("btn_cancel", forgot);
		SceneKit.Caption(cancel).text = "Cancel";
		SceneKit.Click(cancel, forgot, "SetActive", false);
		// The panel is hidden after its children are built; the recover button's SetActive(true)
		// listener is what shows it.
		forgot.SetActive(false);

		// The updated privacy policy to accept.
		GameObject privacyUpdate = SceneKit.Obj("panelPrivacyUpdate", canvas, typeof(Image));
		script.panelPrivacyUpdate = privacyUpdate;
		Text privacyTitle = SceneKit.Label("title_accept_privacy", privacyUpdate, "Privacy policy");
		Text privacyMsg = SceneKit.Label("panel_privacy_accept", privacyUpdate, "Our privacy policy was updated. Please read it and accept it to continue.");
		// The accept button is wired to login.onClick_SubmitPrivacy rather than to the Privacy
		// panel's own close.
		PrivacyPanel(privacyUpdate, script, "onClick_SubmitPrivacy", "Accept");

		// Warning writes its four out parameters straight into the login script's fields.
		Warning(canvas, "imgLoginWarning", out script.imgLoginWarning, out script.warningTrue, out script.warningFalse, out script.txtWarning);
		script.confirmScript = SceneKit.Confirmation(canvas);
		SceneKit.Loading(canvas);
		privacyUpdate.SetActive(false);
		// Fill searches inactive objects too, so the hidden recovery and privacy panels still
		// count when a field is matched by name.
		SceneKit.Fill(canvas);

		language lang = canvas.AddComponent<language>();
		// placeholder is typed as Graphic; the cast with as yields the Text that SceneKit.Control
		// created for the input.
		lang.txt_inputField_email = script.t_InputField_email.placeholder as Text;
		lang.txt_inputField_password = script.t_InputField_password.placeholder as Text;
		lang.txt_btn_login = SceneKit.Caption(script.t_Button_entrar);
		lang.txt_btn_registar = SceneKit.Caption(script.t_btn_registar);
		lang.txt_inputField_validateCode = script.inputFieldValidateCode.placeholder as Text;
		lang.txt_btn_forgotValidateCode = SceneKit.Caption(script.btnForgotValidateCode);
		lang.txt_btn_validateAccount = SceneKit.Caption(script.btnValidateAccount);
		lang.txt_recoverPassword_title = forgotTitle;
		lang.txt_btn_sendMail = SceneKit.Caption(send);
		lang.txt_btn_cancel = SceneKit.Caption(cancel);
		lang.txt_btn_recoverPassword = SceneKit.Caption(recover);
		lang.title_accept_privacy = privacyTitle;
		lang.panel_privacy_accept = privacyMsg;
		lang.txt_quit = SceneKit.Caption(exit);
		// The warning and validation messages are plain strings on language, not Text objects.
		lang.warning_emptyfields = "Please fill in every field.";
		lang.warning_emailEmptyfield = "Please fill in your e-mail.";
		lang.warning_login = "Wrong e-mail or password.";
		lang.warning_accountNotExist = "There is no account with this e-mail.";
		lang.warning_emailValidated = "Your e-mail is validated.";
		lang.warning_sendToEmail = "The code was sent to your e-mail.";
		lang.validate_email = "Please validate your e-mail with the code that was sent to it.";
		lang.warning_recoverPassword = "A new password was sent to your e-mail.";
		lang.wrong_validationCode = "Wrong validation code.";
	}

	public static void Registration()
	{
		// Two scripts share this canvas: registar for a new account and editAccount for an
		// existing one, both found later with GetComponent.
		GameObject canvas = Root(typeof(registar), typeof(editAccount), typeof(appConstants), typeof(internetConnection));
		registar reg = canvas.GetComponent<registar>();
		editAccount edit = canvas.GetComponent<editAccount>();
		// A single cell object serves as CellViewPrefab for all four lists, and it is passed to
		// Fill as a second root.
		GameObject cell = Cell();

		// Registering a new account.
		GameObject register = SceneKit.Obj("panel_register", canvas, typeof(Image));
		// The register panel is stored in both scripts, under each script's own field name.
		reg.panel_register = edit.Panel_principal = register;
		Text regTitle = SceneKit.Label("txt_studentRegistration", register, "Student registration");
		// The same child names (username, email, Dropdown_country…) appear in both panels. Setting
		// the fields explicitly matters: Find would return only the first match under the canvas
		// for either script.
		reg.username = SceneKit.Input("username", register, "Name");
		reg.nickname = SceneKit.Input("nickname", register, "Nickname");
		reg.email = SceneKit.Input("email", register, "E-mail");
		reg.confirmemail = SceneKit.Input("confirmemail", register, "Confirm the e-mail");
		reg.password = SceneKit.Input("password", register, "Password");
		reg.confirmpassword = SceneKit.Input("confirmpassword", register, "Confirm the password");
		reg.Dropdown_language = SceneKit.Control<Dropdown>("Dropdown_language", register);
		SceneKit.On(reg.Dropdown_language.onValueChanged, reg, "onChangeDD_Languages");
		reg.Dropdown_country = List("Dropdown_country", register, cell);
		reg.DropdownSchool = List("DropdownSchool", register, cell);
		reg.school_name = SceneKit.Input("school_name", register, "School name");
		reg.btnAddSchool = SceneKit.Button("btnAddSchool", register, "Add a school", reg, "onClick_AddSelectSchool");
		reg.btnChooseSchool = SceneKit.Button("btnChooseSchool", register, "Choose a school", reg, "onClick_AddSelectSchool");
		Text readPolicy = SceneKit.Label("txt_read_privacy", register, "By registering you accept the privacy policy.");
		Button openPolicy = SceneKit.Control<Button>("btn_privacy", register);
		SceneKit.Caption(openPolicy).text = "Privacy policy";
		// With a null target and method, PrivacyPanel wires the accept button to the panel's own
		// onClick_close.
		reg.privacyController = PrivacyPanel(SceneKit.Obj("privacy", register, typeof(Image)), null, null, "Yes");
		// The policy button calls Privacy.onClick_open, and the panel starts hidden.
		SceneKit.Click(openPolicy, reg.privacyController, "onClick_open");
		reg.privacyController.gameObject.SetActive(false);
		reg.btn_register = SceneKit.Button("btn_register", register, "Register", reg, "OnClickRegister");
		reg.btn_back = SceneKit.Button("btn_back", register, "Back", reg, "goBackToLogin");

		// Editing the account (opened from the worksheet screen).
		GameObject account = SceneKit.Obj("panel_editAccount", canvas, typeof(Image));
		reg.panel_editAccount = edit.Panel_principal_Account = account;
		Text editTitle = SceneKit.Label("txt_titleEditStudent", account, "Edit the account");
		Text lblName = SceneKit.Label("txt_username", account, "Name");
		edit.username = SceneKit.Input("username", account, "Name");
		Text lblNick = SceneKit.Label("txt_nickname", account, "Nickname");
		edit.nickname = SceneKit.Input("nickname", account, "Nickname");
		edit.email = SceneKit.Input("email", account, "E-mail");
		// The e-mail is shown but cannot be edited on the edit panel.
		edit.email.interactable = false;
		Text lblLanguage = SceneKit.Label("txt_language", account, "Language");
		edit.Dropdown_language = SceneKit.Control<Dropdown>("Dropdown_language", account);
		SceneKit.On(edit.Dropdown_language.onValueChanged, edit, "onChangeDD_Languages");
		Text lblCountry = SceneKit.Label("txt_country_school", account, "Country of the school");
		edit.Dropdown_country = List("Dropdown_country", account, cell);
		Text lblSchool = SceneKit.Label("txt_school", account, "School");
		edit.DropdownSchool = List("DropdownSchool", account, cell);
		edit.school_name = SceneKit.Input("school_name", account, "School name");
		edit.btnAddSchoolEdit = SceneKit.Button("btnAddSchoolEdit", account, "Add a school", edit, "onClick_AddSelectSchool");
		edit.btnChooseSchool = SceneKit.Button("btnChooseSchool", account, "Choose a school", edit, "onClick_AddSelectSchool");
		edit.btn_register = SceneKit.Button("btn_register", account, "Submit", edit, "OnClickSubmitEdit");
		edit.btn_back = SceneKit.Button("btn_back", account, "Back", edit, "onClick_voltar");
		account.SetActive(false);

		// One warning box is built and its four references are copied to editAccount, so both
		// scripts show warnings in the same box.
		Warning(canvas, "imgWarning", out reg.imgWarning, out reg.warningTrue, out reg.warningFalse, out reg.txtWarning);
		edit.imgWarning = reg.imgWarning;
		edit.warningTrue = reg.warningTrue;
		edit.warningFalse = reg.warningFalse;
		edit.txtWarning = reg.txtWarning;
		// ConnectionBlocker reads internetConnection from the canvas, which Root added from the
		// script list above.
		ConnectionBlocker(canvas);
		SceneKit.Loading(canvas);
		// Passing cell as a root also queues the ScrollerCell on the cell for filling. Its null
		// fields are looked up in its own tree first, then under the canvas, then under the cell.
		SceneKit.Fill(canvas, cell);

		// registar reads the first language component, editAccount the second.
		language regLang = canvas.AddComponent<language>();
		regLang.txt_studentRegistration = regTitle;
		regLang.txt_inputField_username = reg.username.placeholder as Text;
		regLang.txt_inputField_nickname = reg.nickname.placeholder as Text;
		regLang.txt_if_registerEmail = reg.email.placeholder as Text;
		regLang.txt_inputField_confirm_email = reg.confirmemail.placeholder as Text;
		regLang.txt_if_registerPassword = reg.password.placeholder as Text;
		regLang.txt_inputField_confirmpassword = reg.confirmpassword.placeholder as Text;
		regLang.txt_inputField_schoolName = reg.school_name.placeholder as Text;
		regLang.txt_btn_chooseSchool = SceneKit.Caption(reg.btnChooseSchool);
		regLang.txt_btn_addSchool = SceneKit.Caption(reg.btnAddSchool);
		regLang.txt_btn_register = SceneKit.Caption(reg.btn_register);
		regLang.txt_read_privacy = readPolicy;
		regLang.txt_btn_privacy = SceneKit.Caption(openPolicy);
		regLang.txt_yes = SceneKit.Caption(reg.privacyController.btnAccept);
		// This second language holds only the edit panel's labels; its registration fields stay
		// unset, and the first one likewise lacks the edit labels.
		language editLang = canvas.AddComponent<language>();
		editLang.txt_titleEditStudent = editTitle;
		editLang.txt_username = lblName;
		editLang.txt_nickname = lblNick;
		editLang.txt_language = lblLanguage;
		editLang.txt_country_school = lblCountry;
		editLang.txt_school = lblSchool;
		editLang.txt_inputField_schoolName = edit.school_name.placeholder as Text;
		editLang.txt_btn_chooseSchool = SceneKit.Caption(edit.btnChooseSchool);
		editLang.txt_btn_addSchool = SceneKit.Caption(edit.btnAddSchoolEdit);
		editLang.txt_btn_submit = SceneKit.Caption(edit.btn_register);
	}

	public static void JoinSubjectOrGroup()
	{
		// joinSubject and joinGroup share this canvas and, below, several controls.
		GameObject canvas = Root(typeof(joinSubject), typeof(joinGroup), typeof(appConstants));
		joinSubject subject = canvas.GetComponent<joinSubject>();
		joinGroup group = canvas.GetComponent<joinGroup>();

		subject.btn_join_subject = SceneKit.Button("btn_join_subject", canvas, "Join a subject", subject, "onClick_JoinSubject");
		group.btn_join_group = SceneKit.Button("btn_join_group", canvas, "Join a group", group, "onClick_JoinGroup");
		// The Continue button is stored in both scripts, but its click calls only
		// joinSubject.LoadScene_worksheet.
		subject.btn_nextScene = group.btn_nextScene = SceneKit.Button("btn_nextScene", canvas, "Continue", subject, "LoadScene_worksheet");
		// It starts non-interactable; nothing in this builder enables it.
		subject.btn_nextScene.interactable = false;

		// Behind the open panel: a tap on it closes the panel (both scripts listen to it).
		GameObject blocker = SceneKit.Obj("blocker", canvas, typeof(Image), typeof(Button));
		// The blocker carries a Button and starts hidden; no listener is wired to it here.
		subject.blocker = group.blocker = blocker;
		blocker.SetActive(false);

		GameObject subjectPanel = SceneKit.Obj("Panel_joinSubject", canvas, typeof(Image));
		subject.Panel_joinSubject = subjectPanel;
		Text lblSubject = SceneKit.Label("lbl_DropdownSubject", subjectPanel, "Subject");
		subject.Dropdown_subject = SceneKit.Control<Dropdown>("Dropdown_subject", subjectPanel);
		SceneKit.On(subject.Dropdown_subject.onValueChanged, subject, "onchangeDD_Subject");
		subject.btn_submit = SceneKit.Button("btn_submitSubject", subjectPanel, "Add", subject, "onClick_AddSubject");
		subjectPanel.SetActive(false);

		GameObject groupPanel = SceneKit.Obj("Panel_joinGroup", canvas, typeof(Image));
		group.Panel_joinGroup = groupPanel;
		// The label is stored on joinGroup and reused below as language's lbl_InputfieldGroup.
		group.labelInputFieldGroup = SceneKit.Label("labelInputFieldGroup", groupPanel, "Group code");
		group.InputField_group = SceneKit.Input("InputField_group", groupPanel, "Group code");
		SceneKit.On(group.InputField_group.onValueChanged, group, "onChange_inputField_group");
		group.btn_submit = SceneKit.Button("btn_submitGroup", groupPanel, "Add", group, "onClick_AddGroup");
		groupPanel.SetActive(false);

		// As in registration, one warning box is built and its references are shared with
		// joinGroup.
		Warning(canvas, "imgWarning", out subject.imgWarning, out subject.warningTrue, out subject.warningFalse, out subject.txtWarning);
		group.imgWarning = subject.imgWarning;
		group.warningTrue = subject.warningTrue;
		group.warningFalse = subject.warningFalse;
		group.txtWarning = subject.txtWarning;
		SceneKit.Loading(canvas);
		SceneKit.Fill(canvas);

		language lang = canvas.AddComponent<language>();
		lang.lbl_JoinSubject = SceneKit.Caption(subject.btn_join_subject);
		lang.lbl_DropdownSubject = lblSubject;
		lang.lbl_SubmitSubject = SceneKit.Caption(subject.btn_submit);
		lang.lbl_JoinGroup = SceneKit.Caption(group.btn_join_group);
		lang.lbl_InputfieldGroup = group.labelInputFieldGroup;
		lang.lbl_InputPlaceHolderGroup = group.InputField_group.placeholder as Text;
		lang.lbl_SubmitGroup = SceneKit.Caption(group.btn_submit);
	}

	// The scene's root: a Canvas holding the scene's scripts and appColors' two backgrounds.
	static GameObject Root(params Type[] scripts)
	{
		// With a null parent, the Canvas is a root object of the scene.
		GameObject canvas = SceneKit.Obj("Canvas", null, typeof(Canvas));
		foreach (Type script in scripts)
		{
			// Scripts are added in the order given, and each scene method fetches them back with
			// GetComponent.
			canvas.AddComponent(script);
		}
		appColors colors = canvas.AddComponent<appColors>();
		// The backgrounds are the canvas's first children. In Unity UI later siblings draw on top,
		// so every panel added afterwards appears above them.
		colors.background_bottom = SceneKit.Obj("background_bottom", canvas, typeof(RawImage)).GetComponent<RawImage>();
		colors.background_top = SceneKit.Obj("background_top", canvas, typeof(RawImage)).GetComponent<RawImage>();
		return canvas;
	}

	// The warning box: its text and the icons of success and failure, hidden until a warning.
	static void Warning(GameObject parent, string name, out RawImage box, out Image ok, out Image fail, out Text text)
	{
		// The box is a RawImage holding the success icon, the failure icon and the text as
		// children, in that order.
		GameObject go = SceneKit.Obj(name, parent, typeof(RawImage));
		box = go.GetComponent<RawImage>();
		ok = SceneKit.Obj("warningTrue", go, typeof(Image)).GetComponent<Image>();
		fail = SceneKit.Obj("warningFalse", go, typeof(Image)).GetComponent<Image>();
		text = SceneKit.Obj("txtWarning", go, typeof(Text)).GetComponent<Text>();
		// The box is hidden until a script shows a warning.
		go.SetActive(false);
	}

	// internetConnection's blocker: up while the server cannot be reached, a tap tries again.
	static void ConnectionBlocker(GameObject canvas)
	{
		internetConnection connection = canvas.GetComponent<internetConnection>();
		// The blocker is added after the scene's panels, so as a later sibling it draws over them
		// when active.
		connection.blocker_connectionError = SceneKit.Obj("blocker_connectionError", canvas, typeof(Image));
		// The retry button is not kept; its click calls
		// internetConnection.onClick_btn_blocker_connectionError by name.
		SceneKit.Button("btn_retryConnection", connection.blocker_connectionError, "No connection. Tap to try again.", connection, "onClick_btn_blocker_connectionError");
		connection.blocker_connectionError.SetActive(false);
	}

	// A ScrollerController list: the button showing the choice, the blocker behind the open list,
	// and the list itself (the filter input and the EnhancedScroller holding the cells).
	static ScrollerController List(string name, GameObject parent, GameObject cell)
	{
		// Each list gets its own Canvas component on its root object.
		GameObject go = SceneKit.Obj(name, parent, typeof(Canvas), typeof(ScrollerController));
		ScrollerController list = go.GetComponent<ScrollerController>();
		list.blocker = SceneKit.Obj("blocker", go, typeof(Image), typeof(Button));
		list.btn_SelectedName = SceneKit.Control<Button>("btn_SelectedName", go);
		// The button showing the choice calls ScrollerController.onClick_showSchoolList on click.
		SceneKit.Click(list.btn_SelectedName, list, "onClick_showSchoolList");
		GameObject panel = SceneKit.Obj("list", go, typeof(Image));
		// As Unity makes an InputField, the placeholder comes first (the script reads it so).
		GameObject filter = SceneKit.Obj("inputFilter", panel);
		Text placeholder = SceneKit.Label("Placeholder", filter, "Filter");
		// The InputField is added by hand, after the Placeholder child, so Placeholder is child 0
		// and Text is child 1, unlike SceneKit.Control, which makes Text first.
		list.inputFilter = filter.AddComponent<InputField>();
		list.inputFilter.placeholder = placeholder;
		list.inputFilter.textComponent = SceneKit.Obj("Text", filter, typeof(Text)).GetComponent<Text>();
		SceneKit.On(list.inputFilter.onValueChanged, list, "onChange_Filter");
		list.myScroller = SceneKit.Obj("scroller", panel, typeof(EnhancedScroller)).GetComponent<EnhancedScroller>();
		// The scroller's container is a new child named content, made under the scroller.
		list.myScroller.container = SceneKit.Obj("content", list.myScroller.gameObject);
		// Every list points at the ScrollerCell of the same shared cell object.
		list.CellViewPrefab = cell.GetComponent<ScrollerCell>();
		return list;
	}

	// The prefab of a list's cell: a button with its label and the check of the chosen one.
	static GameObject Cell()
	{
		GameObject go = Engine.Prefab("ScrollerCell");
		Button button = go.AddComponent<Button>();
		ScrollerCell cell = go.AddComponent<ScrollerCell>();
		cell.label = SceneKit.Obj("label", go, typeof(Text)).GetComponent<Text>();
		cell.isChecked = SceneKit.Obj("isChecked", go, typeof(Toggle)).GetComponent<Toggle>();
		// A click on the cell and a change of its toggle both call onClick_Cell.
		SceneKit.Click(button, cell, "onClick_Cell");
		SceneKit.On(cell.isChecked.onValueChanged, cell, "onClick_Cell");
		return go;
	}

	// A Privacy panel (see Privacy) on the object: the policy text and the accept button, wired to
	// the handler it calls (the panel's own close where none is given).
	static Privacy PrivacyPanel(GameObject go, UnityEngine.Object target, string method, string accept)
	{
		Privacy privacy = go.AddComponent<Privacy>();
		// The policy text starts empty.
		privacy.txtPolicy = SceneKit.Label("txtPolicy", go, string.Empty);
		// With no target or method given, the accept button falls back to this Privacy's own
		// onClick_close.
		privacy.btnAccept = SceneKit.Button("btnAccept", go, accept, target != null ? target : privacy, method != null ? method : "onClick_close");
		return privacy;
	}
}
