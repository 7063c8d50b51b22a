// The sign-in side: start, sign in, validate the e-mail, the privacy policy, password recovery,
// registering, editing the account and joining a subject or group (scenes splash, login,
// registration, aderir_disciplina_ou_grupo).
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test owns its App through a using declaration, so App's Dispose runs when the test ends.
/// The tests drive the screens with text commands passed to Run, then check the text that "show"
/// and "scene" return.
/// </summary>
public class SignInTests
{
	/// <summary>
	/// Builds the six typing commands for the registration form. The name and nickname are fixed,
	/// while both e-mails and both passwords are separate arguments so that a test can make one
	/// pair differ. For example, "pw1" and "pw2" reach the passwords-do-not-match warning.
	/// </summary>
	static string[] Fill(string email, string confirmEmail, string password, string confirmPassword) => new[]
	{
		"type username Rita Lopes", "type nickname RitaL", "type email " + email, "type confirmemail " + confirmEmail,
		"type password " + password, "type confirmpassword " + confirmPassword,
	};

	/// <summary>
	/// With no scene argument, App starts at splash. After 1 second the scene is still splash, and
	/// after a further 1.2 seconds it is login.
	/// </summary>
	[Fact]
	public void Start_SetsUpTheServerChecksGpsAndOpensLogin()
	{
		using var app = new App();
		// The stored main address is the test server's base URL plus "milageapp/", so later
		// requests go to the server that App started.
		Assert.Equal(app.Server.BaseUrl + "milageapp/", PlayerPrefs.GetString("url_main_address"));
		// With no gps argument the stored location is "-,-". The next test passes a position and
		// expects it to be kept.
		Assert.Equal("-,-", PlayerPrefs.GetString("gpsLocation"));
		// At a first start with nothing saved there is no school logo. After a saved sign-in,
		// SignIn_WarnsThenOpensWorksheets expects the logo.
		Assert.DoesNotContain("selnenixLogo", app.Show());
		// A "scene" command returns the scene name followed by a newline, hence "splash\n".
		Assert.Equal("splash\n", app.Run("wait 1", "scene"));
		Assert.Equal("login\n", app.Run("wait 1.2", "scene"));
		Assert.Empty(Engine.errors);
	}

	/// <summary>
	/// A main address on port 9 of the loopback address is not the test server's. Once splash runs,
	/// the stored address must have been replaced by the test server's.
	/// </summary>
	[Fact]
	public void Start_FallsBackToTheSecondaryServerAndKeepsTheGivenGps()
	{
		using var app = new App(scene: "login", gps: "38.5,-9.25");
		PlayerPrefs.SetString("url_main_address", "http://127.0.0.1:9/milageapp/");
		SceneManager.LoadScene("splash");
		// "wait 0" steps the scene without letting time pass, which is enough here for splash to
		// make its choice.
		app.Run("wait 0");
		Assert.Equal(app.Server.BaseUrl + "milageapp/", PlayerPrefs.GetString("url_main_address"));
		// The gps value given to App is kept instead of being reset to "-,-".
		Assert.Equal("38.5,-9.25", PlayerPrefs.GetString("gpsLocation"));
	}

	// The sign-in, the school logo and the saved sign-in at the next start
	[Fact]
	public void SignIn_WarnsThenOpensWorksheetsAndSignsInAgainAtTheNextStart()
	{
		using var app = new App(scene: "login");
		// The request log begins here and is read at the end, where it must hold no "pass=".
		StringWriter log = app.LogRequests();
		// Clicking sign in with empty fields shows the warning, and a 2.1-second wait outlasts it.
		Assert.Contains("imgLoginWarning/txtWarning \"Please fill in all the fields.\"", app.Run("click t_Button_entrar", "show"));
		Assert.DoesNotContain("txtWarning", app.Run("wait 2.1", "show"));
		// SignIn's returned text is joined with Show, so the message may come from either.
		Assert.Contains("\"Wrong e-mail or password.\"", app.SignIn("ana@example.com", "wrong") + app.Show());
		Assert.Equal("choose_worksheet\n", app.SignIn("ana@example.com", "ana123") + app.Run("scene"));
		Assert.Equal("ana@example.com", PlayerPrefs.GetString("user_email"));
		// The user id is stored as a string. Ana is user 1 on the test server.
		Assert.Equal("1", PlayerPrefs.GetString("current_id_user"));

		// After the restart, the saved sign-in shows the school logo and reaches choose_worksheet
		// within 2.1 seconds with nothing typed.
		app.Restart();
		Assert.Contains("Canvas/selnenixLogo [image", app.Show());
		Assert.Equal("choose_worksheet\n", app.Run("wait 2.1", "scene"));
		Assert.Empty(Engine.errors);
		// The automatic sign-in calls refresh_form_subjects instead of sending the password again.
		Assert.Contains("refresh_form_subjects", log.ToString());
		Assert.DoesNotContain("pass=", log.ToString());
	}

	[Fact]
	public void SignIn_LabelsInTheUsersLanguageUntilLogout_AndEscapeQuits()
	{
		using var app = new App(scene: "login");
		// Bruno's account uses Portuguese, so after signing in the labels are Portuguese and
		// language_labels_app records it.
		app.SignIn("bruno@example.com", "bruno123");
		Assert.Contains("Fazer exercícios", app.Show());
		Assert.Equal("Portuguese", PlayerPrefs.GetString("language_labels_app"));

		// A user_email of "logout" marks a signed-out user, and the login scene then shows English
		// labels.
		PlayerPrefs.SetString("user_email", "logout");
		app.Restart("login");
		Assert.Contains("t_Button_entrar [button] Sign in", app.Show());
		// Pressing Escape on login must make the player quit.
		app.Run("key Escape");
		Assert.True(app.Player.Quit);
	}

	[Fact]
	public void Validate_WrongCodeWarnsSendAgainMailsItRightCodeContinues()
	{
		// Diana's account is not yet validated, so signing in shows the validation panel instead
		// of moving on.
		using var app = new App(scene: "login");
		StringWriter log = app.LogRequests();
		string screen = app.SignIn("diana@example.com", "diana123") + app.Show();
		Assert.Contains("panelValidateAccount/btnValidateAccount [button] Validate", screen);
		Assert.Contains("\"Please validate your e-mail with the code we sent you.\"", screen);

		// The code typed in lower case is shown in upper case, and "XXX999" is still wrong.
		screen = app.Run("type InputFieldValidateCode xxx999", "click btnValidateAccount", "show");
		Assert.Contains("InputFieldValidateCode [input] \"XXX999\"", screen);
		Assert.Contains("\"Wrong validation code.\"", screen);

		Assert.Contains("\"We sent the validation code to your e-mail.\"", app.Run("click btnForgotValidateCode", "show"));
		// The mail sent by the test server carries Diana's code, which the next step types in
		// lower case and which is accepted.
		Assert.Contains("your validation code is: K7Q2XZ", app.Mail);

		Assert.Equal("choose_worksheet\n", app.Run("type InputFieldValidateCode k7q2xz", "click btnValidateAccount", "scene"));
		Assert.DoesNotContain("pass=", log.ToString());
		// After validation, signing in again no longer shows the panel.
		app.Restart("login");
		Assert.DoesNotContain("panelValidateAccount", app.Show());
	}

	[Fact]
	public void Validate_PanelHidesWhenAnotherEmailIsTyped()
	{
		using var app = new App(scene: "login");
		app.SignIn("diana@example.com", "diana123");
		// The panel stays while the same address is typed again and hides once another address is
		// typed.
		Assert.Contains("panelValidateAccount", app.Run("type t_InputField_email diana@example.com", "show"));
		Assert.DoesNotContain("panelValidateAccount", app.Run("type t_InputField_email ana@example.com", "show"));
	}

	[Fact]
	public void Privacy_UpdatedPolicyIsShownAndAcceptedOnce()
	{
		using var app = new App(scene: "login");
		// Eva's sign-in asks her to accept the updated policy before moving on.
		string screen = app.SignIn("eva@example.com", "eva123") + app.Show();
		Assert.Contains("panelPrivacyUpdate/title_accept_privacy \"Privacy policy updated\"", screen);
		Assert.Contains("panelPrivacyUpdate/txtPolicy \"We keep your name", screen);
		Assert.Equal("choose_worksheet\n", app.Run("click btnAccept", "scene"));

		app.Restart("login");
		// Right after the restart, login leaves for choose_worksheet with no policy panel, so
		// acceptance is asked only once.
		Assert.Equal("choose_worksheet\n", app.Run("scene"));
	}

	[Fact]
	public void RecoverPassword_WarnsOnEmptyAndUnknownMailsAKnownOne()
	{
		using var app = new App(scene: "login");
		// Sending with an empty field keeps the recovery panel open with a warning.
		string screen = app.Run("click btn_recoverPassword", "click Button_sendMail", "show");
		Assert.Contains("panelforgotPassword/if_email", screen);
		Assert.Contains("\"Please fill in the field.\"", screen);

		screen = app.Run("type if_email nobody@example.com", "click Button_sendMail", "show");
		// An unknown address closes the panel and shows the no-account message.
		Assert.DoesNotContain("panelforgotPassword", screen);
		Assert.Contains("\"There is no account with this e-mail.\"", screen);

		screen = app.Run("click btn_recoverPassword", "type if_email ana@example.com", "click Button_sendMail", "show");
		Assert.Contains("\"We sent your password to your e-mail.\"", screen);
		// The test server mails the stored password, so the mail can be checked for "ana123".
		Assert.Contains("Your password is: ana123", app.Mail);
		Assert.DoesNotContain("panelforgotPassword", app.Run("click btn_recoverPassword", "click btn_cancel", "show"));
	}

	[Fact]
	public void Register_WithANewSchoolGoesBackToLogin()
	{
		using var app = new App(scene: "login");
		// The language list starts with a "Language" placeholder at index 0. Choosing English
		// (index 1) removes the placeholder, so English becomes 0 and Portuguese 1. No school list
		// appears before a country is chosen.
		string screen = app.Run("click t_btn_registar", "show");
		Assert.Contains("Dropdown_language [dropdown] Language {0: Language | 1: English | 2: Portuguese}", screen);
		Assert.Contains("Dropdown_country/btn_SelectedName [button] Country of the school", screen);
		Assert.DoesNotContain("DropdownSchool", screen);

		// Filtering countries by "p" keeps Portugal and drops United Kingdom.
		screen = app.Run("select Dropdown_language 1", "click Dropdown_country/btn_SelectedName", "type inputFilter p", "show");
		Assert.Contains("Dropdown_language [dropdown] English {0: English | 1: Portuguese}", screen);
		Assert.Contains("content/Portugal [button]", screen);
		Assert.DoesNotContain("United Kingdom", screen);

		// Choosing Portugal lists only Portuguese schools.
		screen = app.Run("click Portugal", "click DropdownSchool/btn_SelectedName", "show");
		Assert.Contains("Dropdown_country/btn_SelectedName [button] Portugal", screen);
		Assert.Contains("content/Escola Secundária do Porto [button]", screen);
		Assert.DoesNotContain("Hilltop School", screen);

		// Clicking the blocker closes the school list. btnAddSchool is offered for Portugal but
		// not for United Kingdom.
		app.Run("click DropdownSchool/blocker", "click btnAddSchool", "type school_name Escola Nova");
		app.Run(Fill("rita+1@example.com", "rita+1@example.com", "pw1", "pw1"));
		// The log begins only now, so it covers register_user, which must carry no "password=".
		StringWriter log = app.LogRequests();
		screen = app.Run("click btn_register", "show");
		Assert.Contains("register_user", log.ToString());
		Assert.DoesNotContain("password=", log.ToString());
		Assert.Contains("\"Registration done. Check your e-mail for the validation code.\"", screen);
		Assert.Contains("validation code is:", app.Mail);
		// After the success message, login returns by itself within 2.1 seconds. The new account
		// then needs validation.
		Assert.Equal("login\n", app.Run("wait 2.1", "scene"));
		Assert.Contains("panelValidateAccount", app.SignIn("rita+1@example.com", "pw1") + app.Show());
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void Register_WarnsOnEmptyFieldsDifferentPasswordsOrMailsAndMailInUse()
	{
		using var app = new App(scene: "login");
		app.Run("click t_btn_registar", "select Dropdown_language 1", "click Dropdown_country/btn_SelectedName", "click United Kingdom");
		Assert.DoesNotContain("btnAddSchool", app.Show());
		app.Run("click DropdownSchool/btn_SelectedName", "click Hilltop School");
		// Each warning is reached by fixing the cause of the one before: empty fields first, then
		// passwords, then e-mails, and last the address Ana already uses.
		Assert.Contains("\"Please fill in all the fields.\"", app.Run("click btn_register", "show"));
		app.Run(Fill("ana@example.com", "ana@example.com", "pw1", "pw2"));
		Assert.Contains("\"The passwords do not match.\"", app.Run("click btn_register", "show"));
		app.Run("type confirmpassword pw1", "type confirmemail ana@example.org");
		Assert.Contains("\"The e-mails do not match.\"", app.Run("click btn_register", "show"));
		app.Run("type confirmemail ana@example.com");
		Assert.Contains("\"This e-mail is already in use.\"", app.Run("click btn_register", "show"));
		Assert.Equal("login\n", app.Run("click btn_back", "scene"));
	}

	[Fact]
	public void Register_NoConnectionBlockerUntilTheServerIsBack()
	{
		using var app = new App(scene: "login");
		app.Run("click t_btn_registar", "select Dropdown_language 1", "click Dropdown_country/btn_SelectedName", "click United Kingdom",
			"click DropdownSchool/btn_SelectedName", "click Hilltop School");
		app.Run(Fill("rita@example.com", "rita@example.com", "pw1", "pw1"));
		// With the server stopped, registering raises a blocker with a retry button. Retrying
		// keeps the blocker while the server is down and removes it once the server is back.
		app.StopServer();
		Assert.Contains("blocker_connectionError/btn_retryConnection [button]", app.Run("click btn_register", "show"));
		Assert.Contains("blocker_connectionError", app.Run("click btn_retryConnection", "show"));

		app.StartServerAgain();
		Assert.DoesNotContain("blocker_connectionError", app.Run("click btn_retryConnection", "show"));
		// After the blocker goes, the same filled form registers.
		Assert.Contains("\"Registration done.", app.Run("click btn_register", "show"));
	}

	// After a first start with no connection, the sign-in downloads the labels.
	[Fact]
	public void SignIn_AfterAFirstStartWithNoConnectionGetsTheLabels()
	{
		// A server started and stopped at once gives App a first start with no connection.
		// StartServerAgain brings the server up before the sign-in.
		Server.AppServer down = Server.AppServer.Start(0);
		down.Stop();
		using var app = new App(scene: "login", server: down);
		app.StartServerAgain();
		app.SignIn("ana@example.com", "ana123");
		// "Year" on the worksheets screen shows that the sign-in fetched the labels that the
		// failed start could not.
		Assert.Contains("YearText \"Year\"", app.Run("show"));
	}

	[Fact]
	public void EditAccount_FilledInSubmitAfterAChangeSavedBackToWorksheets()
	{
		using var app = new App(scene: "login");
		app.SignIn("ana@example.com", "ana123");
		// Opening registration while signed in shows the edit-account panel filled from the
		// account, with Submit disabled.
		app.Restart("registration");
		string screen = app.Show();
		Assert.Contains("panel_editAccount/username [input] \"Ana Silva\"", screen);
		Assert.Contains("panel_editAccount/Dropdown_language [dropdown] English", screen);
		Assert.Contains("panel_editAccount/Dropdown_country/btn_SelectedName [button] Portugal", screen);
		Assert.Contains("panel_editAccount/DropdownSchool/btn_SelectedName [button] Escola Básica do Castelo", screen);
		Assert.Contains("panel_editAccount/btn_register [button, disabled] Submit", screen);
		Assert.DoesNotContain("panel_register", screen);

		Assert.Contains("btn_register [button] Submit", app.Run("type nickname Ana", "show"));
		// Submit is enabled only while a field differs from the saved one. Typing back "AnaS"
		// disables it again.
		Assert.Contains("btn_register [button, disabled] Submit", app.Run("type nickname AnaS", "show"));
		app.StopServer();
		// A save that fails shows the server error and keeps btn_back available.
		screen = app.Run("type nickname Aninhas", "click btn_register", "show");
		Assert.Contains("\"Server error. Please try again later.\"", screen);
		Assert.Contains("btn_back [button]", screen);
		app.StartServerAgain();
		StringWriter log = app.LogRequests();
		app.Run("type nickname Aninhas", "select Dropdown_language 1", "click btn_register");
		// A successful save stores the new nickname and the label language, then returns to
		// choose_worksheet within 2.1 seconds.
		Assert.Equal("choose_worksheet\n", app.Run("wait 2.1", "scene"));
		Assert.Equal("Aninhas", PlayerPrefs.GetString("current_username"));
		Assert.Equal("Portuguese", PlayerPrefs.GetString("language_labels_app"));
		Assert.DoesNotContain("pass=", log.ToString());

		// An e-mail with a plus sign
		app.Get("register_user?email=ana%2B2%40example.com&password=pw&name=Ana&nickname=AnaT&cod_country=PT&id_school=1");
		// The account with a plus sign in its address is created directly on the server, escaped
		// as %2B and %40. Signing in as that user and saving a new nickname checks that such an
		// address still saves.
		PlayerPrefs.SetString("user_email", "logout");
		app.Restart("login");
		app.SignIn("ana+2@example.com", "pw");
		// prevScene is set the way choose_worksheet leaves it before registration opens.
		PlayerPrefs.SetString("prevScene", "choose_worksheet");
		app.Restart("registration");
		app.Run("type nickname AnaTwo", "click btn_register", "wait 2.1");
		Assert.Equal("AnaTwo", PlayerPrefs.GetString("current_username"));
	}

	[Fact]
	public void Join_SubjectThenGroupThenContinue()
	{
		using var app = new App(scene: "login");
		app.SignIn("gary@example.com", "gary123");
		// Gary has no subject yet, so Continue stays disabled until one is added.
		Assert.Contains("btn_nextScene [button, disabled] Continue", app.Show());
		string screen = app.Run("click btn_join_subject", "show");
		Assert.Contains("Dropdown_subject [dropdown] Choose a subject {0: Choose a subject | 1: Mathematics - 7th grade | 2: Mathematics - 8th grade}", screen);
		// Submitting while the placeholder is selected repeats "Choose a subject".
		Assert.Contains("\"Choose a subject\"", app.Run("click btn_submitSubject", "show"));
		// with no connection the subject is not added: a warning, the panel stays, Continue stays off
		app.StopServer();
		// Each "wait 2.1" lets the previous message pass before the next action.
		screen = app.Run("wait 2.1", "select Dropdown_subject 1", "click btn_submitSubject", "wait 2.1", "show");
		Assert.DoesNotContain("Subject added.", screen);
		Assert.Contains("Panel_joinSubject", screen);
		Assert.Contains("btn_nextScene [button, disabled] Continue", screen);
		Assert.Contains("\"Please check your internet connection and try again.\"", app.Run("click btn_submitSubject", "show"));
		app.StartServerAgain();
		StringWriter log = app.LogRequests();
		// Once the server is back, the same button adds subject 1, which is still selected, and
		// then Continue is enabled.
		Assert.Contains("\"Subject added.\"", app.Run("wait 2.1", "click btn_submitSubject", "show"));
		Assert.Contains("btn_nextScene [button] Continue", app.Run("wait 2.1", "show"));

		screen = app.Run("click btn_join_group", "type InputField_group nope", "click btn_submitGroup", "show");
		// Group codes are shown in upper case as typed.
		Assert.Contains("InputField_group [input] \"NOPE\"", screen);
		Assert.Contains("\"This group code does not exist.\"", screen);
		app.StopServer();
		screen = app.Run("wait 2.1", "type InputField_group 7A-MATH", "click btn_submitGroup", "show");
		Assert.Contains("\"Please check your internet connection and try again.\"", screen);
		Assert.DoesNotContain("Group added.", screen);
		app.StartServerAgain();
		Assert.Contains("\"Group added.\"", app.Run("wait 2.1", "click btn_submitGroup", "show"));
		// After joining, recebeDados must contain the group code.
		Assert.Contains("7A-MATH", PlayerPrefs.GetString("recebeDados"));
		Assert.DoesNotContain("Panel_joinGroup", app.Run("wait 2.1", "show"));
		// The refresh after joining sends the e-mail with "@" escaped as %40 and sends no
		// password.
		Assert.Contains("/refresh_form_subjects?email=gary%40example.com ", log.ToString());
		Assert.DoesNotContain("pass=", log.ToString());
		Assert.Equal("choose_worksheet\n", app.Run("click btn_nextScene", "scene"));
	}

	// The loading spinner's blocker is up while a request is in flight.
	[Fact]
	public void Loading_BlockerIsUpWhileSigningIn()
	{
		using var app = new App(scene: "login");
		// HoldingLog makes each server log write wait on this event, so the sign-in reply is held
		// until hold.Set.
		using var hold = new ManualResetEventSlim(false);
		app.Run("type t_InputField_email ana@example.com", "type t_InputField_password ana123");
		app.Server.Log = new HoldingLog(hold);
		// Invoking onClick directly and stepping a single frame lets the blocker be checked before
		// any "wait" could let the reply through.
		app.Player.Find("t_Button_entrar").GetComponent<Button>().onClick.Invoke();
		Engine.Frame();
		Assert.True(app.Player.Find("LoadingEffect/blocker").activeSelf);
		// Releasing the event lets the reply arrive, and the scene moves on to choose_worksheet.
		hold.Set();
		Assert.Equal("choose_worksheet\n", app.Run("wait 0.1", "scene"));
	}

	// A request log that holds every reply until it is let go.
	sealed class HoldingLog : StringWriter
	{
		readonly ManualResetEventSlim hold;
		public HoldingLog(ManualResetEventSlim hold) { this.hold = hold; }
		/// <summary>
		/// Each write waits on the event for at most 10000 milliseconds, so a test that never sets
		/// it is delayed rather than stuck. The write itself keeps no text.
		/// </summary>
		public override void WriteLine(string value) => hold.Wait(10000);
	}
}
