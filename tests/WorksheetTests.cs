// The worksheet screen (scene choose_worksheet): choosing a worksheet, the password, subjects and
// groups, rankings, chat, offline mode, logout, the geocaching button and Escape.
using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Server;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Each test drives the app with text commands passed to Run, such as click, type, select, hover,
/// wait, show and scene. It then checks the rendered screen text, PlayerPrefs, files under app.Data
/// or the request log, and ends by asserting that Engine.errors stayed empty.
/// </summary>
public class WorksheetTests
{
	// Ana signed in through the login scene, on the worksheet screen.
	static App AnaSignedIn(AppServer server = null)
	{
		// A null server is handed to App unchanged; tests that need different data pass the server
		// built by ServerWith instead.
		App app = new App(scene: "login", server: server);
		app.SignIn("ana@example.com", "ana123");
		// Run returns the scene name followed by a newline. Checking it here makes a failed
		// sign-in fail in the helper rather than at a later, less clear step.
		Assert.Equal("choose_worksheet\n", app.Run("scene"));
		return app;
	}

	// A server whose seed has Ana's record changed.
	static AppServer ServerWith(Action<JsonObject> changeAna)
	{
		// The seed is read from the folder holding the AppServer assembly, so seed.json must be
		// copied next to the build output.
		string dir = Path.GetDirectoryName(typeof(AppServer).Assembly.Location);
		JsonNode seed = JsonNode.Parse(File.ReadAllText(Path.Combine(dir, "seed.json")));
		// First throws if no user has Ana's email. The callback edits the JsonObject in place, so
		// its changes are part of the tree serialized on the next line.
		changeAna(seed["users"].AsArray().First(u => (string)u["email"] == "ana@example.com").AsObject());
		// A new Guid in the "N" format gives each call its own file name, so concurrent servers
		// never read each other's seed.
		string path = Path.Combine(Path.GetTempPath(), "seed-" + Guid.NewGuid().ToString("N") + ".json");
		File.WriteAllText(path, seed.ToJsonString());
		AppServer server = AppServer.Start(0, path);
		// The temporary seed is deleted as soon as Start returns, so this relies on Start having
		// finished reading it by then.
		File.Delete(path);
		return server;
	}

	/// <summary>
	/// For a missing key Unity's PlayerPrefs.GetString returns an empty string, so tests comparing
	/// Pref values cannot tell "unset" from "set to empty".
	/// </summary>
	static string Pref(string key) => PlayerPrefs.GetString(key);

	static bool Shown(App app, string name)
	{
		// Find may either throw PlayerException or return null for a missing object; both count as
		// not shown, so Assert.False works either way.
		try { return app.Player.Find(name) != null; }
		catch (PlayerException) { return false; }
	}

	[Fact]
	public void Choose_FillsTheDropdownsColoursTheLevelsBlocksAndOpensAWorksheet()
	{
		using App app = AnaSignedIn();
		string screen = app.Show();
		Assert.Contains("years_dropdown [dropdown] Mathematics - 7th grade {0: Mathematics - 7th grade | 1: Mathematics - 8th grade}", screen);
		Assert.Contains("chapters_dropdown [dropdown] Numbers {0: Numbers | 1: Geometry}", screen);
		Assert.Contains("themes_dropdown [dropdown] Integers {0: Integers | 1: Fractions}", screen);
		// The points label shows Ana's total from the seed; the offline test later checks it grows
		// from 16 to 30.
		Assert.Contains("lbltotalPoints \"16\"", screen);
		// This local function reads the colour of the worksheet button's image, which encodes the
		// level of each worksheet.
		Color Level(string worksheet) => app.Player.Find(worksheet).GetComponent<Button>().image.color;
		Assert.Equal(Color.green, Level("Integers - Beginner"));
		Assert.Equal(Color.yellow, Level("Integers - Intermediate"));
		Assert.Equal(Color.red, Level("Integers - Advanced"));
		Assert.Equal(Color.cyan, Level("Integers - Exam"));
		Assert.Equal(new Color(0.83f, 0.54f, 1f, 1f), Level("Integers - Revision"));

		// The geocaching worksheet not yet activated: blocked, its notice on hover, no opening.
		Assert.Contains("Integers at the castle/blocked [image", screen);
		// Hover and leave add and remove the info child. Only the start of the notice text is
		// matched, so the rest of the wording can change freely.
		Assert.Contains("Integers at the castle/info/txt_blocked_geocaching \"Go to its place", app.Run("hover Integers at the castle", "show"));
		Assert.DoesNotContain("txt_blocked_geocaching", app.Run("leave Integers at the castle", "show"));
		Assert.Equal("choose_worksheet\n", app.Run("click Integers at the castle", "scene"));

		// Each dropdown reloads the next ones.
		screen = app.Run("select years_dropdown 1", "show");
		// Choosing another year resets the chapter and theme dropdowns to their first entries, and
		// the list then holds only that theme's worksheets.
		Assert.Contains("chapters_dropdown [dropdown] Algebra {0: Algebra | 1: Functions}", screen);
		Assert.Contains("themes_dropdown [dropdown] Equations {0: Equations}", screen);
		Assert.Contains("content_worksheet/Equations - Beginner [button]", screen);
		Assert.DoesNotContain("Integers", screen);
		// Order matters here: the chapter index refers to the list of the year just selected, so
		// year 0 must be chosen first.
		screen = app.Run("select years_dropdown 0", "select chapters_dropdown 1", "show");
		Assert.Contains("themes_dropdown [dropdown] Triangles {0: Triangles}", screen);
		Assert.Contains("content_worksheet/Triangles - Intermediate [button]", screen);

		Assert.Equal("play_questions\n", app.Run("click Triangles - Intermediate", "scene"));
		// The ids of the chosen year, chapter and theme, the chapter and worksheet names, and the
		// mode are stored as strings. The mode is stored as "False", with a capital F.
		Assert.Equal(new[] { "1", "2", "3", "Geometry", "Triangles - Intermediate", "False" },
			new[] { "id_year_vista1_5", "id_chapter_vista1_5", "id_theme_vista1_5", "current_chapter", "current_worksheet", "avaliarOutros" }.Select(Pref));
		// The assignment id is the worksheet id with "001" appended; a worksheet id of 7, for
		// example, would give 7001.
		Assert.Equal(Pref("current_id_worksheet") + "001", Pref("current_id_assignment"));
		Assert.Empty(Engine.errors);
	}

	// The two buttons: the pressed one cannot be pressed again and shows its mark; the choice is
	// kept at the next start, and a subject without peer evaluation goes back to the exercises.
	[Fact]
	public void DoOrEvaluate_SwitchesTheListAndIsKeptAtTheNextStart()
	{
		using App app = AnaSignedIn();
		// Doing exercises is the default mode: its button starts disabled, and only its imgTrue
		// mark is visible.
		Assert.Contains("btn_fazerExercicios [button, disabled]", app.Show());
		Assert.True(Shown(app, "btn_fazerExercicios/imgTrue"));
		Assert.False(Shown(app, "btn_avaliarOutros/imgTrue"));

		// In evaluate mode the list shrinks, so Beginner remains and Intermediate goes, and the
		// offline button is removed.
		string screen = app.Run("click btn_avaliarOutros", "show");
		Assert.Contains("btn_fazerExercicios [button] Do exercises", screen);
		Assert.Contains("btn_avaliarOutros [button, disabled]", screen);
		Assert.Contains("content_worksheet/Integers - Beginner", screen);
		Assert.DoesNotContain("Integers - Intermediate", screen);
		Assert.DoesNotContain("btnOfflineMode", screen);
		Assert.True(Shown(app, "btn_avaliarOutros/imgTrue"));

		// Restart with a scene name starts again straight into that scene while keeping
		// PlayerPrefs, which is where the mode choice survives.
		app.Restart("choose_worksheet");
		Assert.Contains("btn_avaliarOutros [button, disabled]", app.Show());
		Assert.DoesNotContain("Integers - Intermediate", app.Show());
		app.Run("click Integers - Beginner");
		// Opening a worksheet in evaluate mode stores "True", capitalised in the same way as the
		// "False" checked in the first test.
		Assert.Equal("True", Pref("avaliarOutros"));

		app.Restart("choose_worksheet");
		// The 8th grade subject has no peer evaluation. The evaluate button vanishes, the mode
		// falls back to exercises, and btn_interactable is stored as lowercase "false".
		screen = app.Run("select years_dropdown 1", "show");
		Assert.DoesNotContain("btn_avaliarOutros", screen);
		Assert.Contains("btn_fazerExercicios [button, disabled]", screen);
		Assert.Contains("Equations - Intermediate", screen);
		Assert.Equal("false", Pref("btn_interactable"));
		Assert.Empty(Engine.errors);
	}

	// The help and the geocaching button follow what the teacher uses.
	[Fact]
	public void Help_ShowsOnlyTheLevelsInUse()
	{
		using App app = AnaSignedIn(server: ServerWith(ana => { ana["exams"] = false; ana["geocaching"] = false; }));
		string screen = app.Run("click btnHelp", "show");
		Assert.Contains("panel_ajuda/txt_help_worksheet_levels", screen);
		Assert.Contains("panel_ajuda/lblRepeatAjuda \"Revision\"", screen);
		Assert.DoesNotContain("lblExamsAjuda", screen);
		Assert.DoesNotContain("lblGeoCacheAjuda", screen);
		Assert.DoesNotContain("btn_geocaching", screen);
		// Clicking the blocker behind the panel closes the help.
		Assert.DoesNotContain("panel_ajuda", app.Run("click panel_blocker", "show"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void Password_WarnsThenChangesItForTheNextSignIn()
	{
		using App app = AnaSignedIn();
		// LogRequests captures one line per request. The later checks use it to inspect the URL
		// that was sent and to confirm the old password never appears in it.
		StringWriter log = app.LogRequests();
		app.Run("click btnConfiguration", "click btnChangePassword");
		// Empty fields are checked before anything is compared or sent.
		Assert.Contains("txtWarning \"Please fill in all the fields.\"", app.Run("click btnSubmitNewPassword", "show"));
		Assert.Contains("txtWarning \"The passwords do not match.\"",
			app.Run("type actualPassword ana123", "type newPassword new1", "type repeatPassword new2", "click btnSubmitNewPassword", "show"));
		// Typed fields keep their text between runs, so newPassword is still "new1". Retyping
		// repeatPassword makes the pair match, which leaves the wrong current password as the only
		// error.
		Assert.Contains("txtWarning \"The current password is wrong.\"",
			app.Run("type actualPassword wrong", "type repeatPassword new1", "click btnSubmitNewPassword", "show"));
		// Only the current password is retyped; the new and repeated fields still hold "new1".
		string screen = app.Run("type actualPassword ana123", "click btnSubmitNewPassword", "show");
		Assert.Contains("txtWarning \"Password changed.\"", screen);
		// A successful change clears the input fields.
		Assert.Contains("newPassword [input] \"\"", screen);
		// The panel closes on its own after about two seconds, so waiting 2.1 seconds lands just
		// after that.
		Assert.DoesNotContain("PanelConfiguration", app.Run("wait 2.1", "show"));
		// The trailing space marks the end of the URL in the log line, so id_user=1 must be the
		// last query parameter.
		Assert.Contains("/change?id_user=1 ", log.ToString());
		Assert.DoesNotContain("ana123", log.ToString());
		app.Restart();
		// Restart without a scene begins at the start screen. The stored sign-in takes effect
		// after a delay, moving to the worksheet screen within 2.1 seconds.
		Assert.Equal("choose_worksheet\n", app.Run("wait 2.1", "scene"));

		app.Run("click btnConfiguration", "click btnLogout");
		// Signing in with the old password leaves the app on the login scene.
		app.SignIn("ana@example.com", "ana123");
		Assert.Equal("login\n", app.Run("scene"));
		// The email field keeps its text, so only the password is retyped to sign in with the new
		// one.
		app.Run("type t_InputField_password new1", "click t_Button_entrar");
		Assert.Equal("choose_worksheet\n", app.Run("scene"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void SubjectAndGroup_WarnThenJoinAndRefreshTheYears()
	{
		using App app = AnaSignedIn(server: ServerWith(ana => ana["group_codes"] = new JsonArray("7A-MATH")));
		StringWriter log = app.LogRequests();
		Assert.Contains("years_dropdown [dropdown] Mathematics - 7th grade {0: Mathematics - 7th grade}", app.Show());
		app.Run("click btnConfiguration", "click btnJoinSubject");
		string screen = app.Run("click btnAddSubject", "show");
		// Entry 0 of the subject dropdown is a placeholder, so pressing Add while it is selected
		// only shows the "Choose a subject" warning.
		Assert.Contains("Dropdown_subject [dropdown] Choose a subject {0: Choose a subject | 1: Mathematics - 7th grade | 2: Mathematics - 8th grade}", screen);
		Assert.Contains("txtWarningSubject \"Choose a subject\"", screen);
		Assert.DoesNotContain("txtWarningSubject", app.Run("wait 2.1", "show"));
		// Index 2 is the 8th grade subject. Once it is added, the years dropdown gains it at once,
		// without a restart.
		screen = app.Run("select Dropdown_subject 2", "click btnAddSubject", "show");
		Assert.Contains("txtWarningSubject \"Subject added.\"", screen);
		Assert.Contains("years_dropdown [dropdown] Mathematics - 7th grade {0: Mathematics - 7th grade | 1: Mathematics - 8th grade}", screen);
		Assert.DoesNotContain("Panel_joinSubject", app.Run("wait 2.1", "show"));

		// The class group of the 8th grade: its chat appears with it.
		Assert.DoesNotContain("btnChat", app.Run("select years_dropdown 1", "show"));
		app.Run("click btnJoinGroup");
		Assert.Contains("txtWarningGroup \"Please fill in the field.\"", app.Run("click btnAddGroup", "show"));
		screen = app.Run("type InputField_group nope", "click btnAddGroup", "show");
		// The group code is upper-cased as it is typed, so "nope" shows as "NOPE", and the
		// lowercase "8b-math" below is accepted.
		Assert.Contains("InputField_group [input] \"NOPE\"", screen);
		Assert.Contains("txtWarningGroup \"This group code does not exist.\"", screen);
		screen = app.Run("type InputField_group 8b-math", "click btnAddGroup", "show");
		Assert.Contains("txtWarningGroup \"Group added.\"", screen);
		Assert.Contains("InputField_group [input] \"\"", screen);
		Assert.DoesNotContain("Panel_joinGroup", app.Run("wait 2.1", "show"));
		Assert.Contains("btnChat [button]", app.Run("select years_dropdown 1", "show"));
		// The refresh request sends the email URL-encoded, with @ as %40, and the trailing space
		// shows email is its last parameter.
		Assert.Contains("/refresh_form_subjects?app=APP&email=ana%40example.com ", log.ToString());
		// No logged request carries a pass= parameter.
		Assert.DoesNotContain("pass=", log.ToString());
		Assert.Empty(Engine.errors);
	}

	// A user with no subject yet gets an empty screen, without errors.
	[Fact]
	public void Choose_WithNoSubjectLoadsEmpty()
	{
		using App app = new App(scene: "login");
		// Gary's seed has no subject. Restarting into the worksheet scene skips the delayed
		// automatic sign-in.
		app.SignIn("gary@example.com", "gary123");
		app.Restart("choose_worksheet");
		string screen = app.Show();
		// With no subject, the dropdown renders an empty caption (hence the two spaces) and an
		// empty option list.
		Assert.Contains("years_dropdown [dropdown]  {}", screen);
		Assert.DoesNotContain("btnChat", screen);
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void Rankings_BySchoolCountryWorldAndCompetition()
	{
		using App app = AnaSignedIn();
		string screen = app.Run("click btnRanking", "show");
		// The fourth entry is the competition of the 7th grade subject.
		Assert.Contains("DropdownClassifications [dropdown] School {0: School | 1: Portugal | 2: World | 3: 7th grade challenge}", screen);
		// Ranking rows are children named after their rank. Row 3 is missing, so the school
		// ranking holds two entries, with BrunoC first on 51 points.
		Assert.Contains("content_ranking/1/txtRank \"1\"", screen);
		Assert.Contains("content_ranking/1/txtNickName \"BrunoC\"", screen);
		Assert.Contains("content_ranking/1/txtPoints \"51\"", screen);
		Assert.Contains("content_ranking/2/txtNickName \"AnaS\"", screen);
		Assert.DoesNotContain("content_ranking/3/", screen);
		// Wider rankings add students from other schools, such as DianaR fourth in the country and
		// GaryB fifth in the world.
		Assert.Contains("content_ranking/4/txtNickName \"DianaR\"", app.Run("select DropdownClassifications 1", "show"));
		Assert.Contains("content_ranking/5/txtNickName \"GaryB\"", app.Run("select DropdownClassifications 2", "show"));
		screen = app.Run("select DropdownClassifications 3", "show");
		Assert.Contains("content_ranking/4/txtNickName \"DianaR\"", screen);
		// The competition ranking reaches rank 4 but has no fifth row.
		Assert.DoesNotContain("content_ranking/5/", screen);

		// A subject without competition has three rankings.
		app.Run("click btnCloseRanking", "select DropdownClassifications 0", "select years_dropdown 1");
		// The competition entry disappears for the 8th grade subject, leaving only School,
		// Portugal and World.
		Assert.Contains("{0: School | 1: Portugal | 2: World}", app.Run("click btnRanking", "show"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void Chat_ReadsBothScopesAndSendsWithText()
	{
		using App app = AnaSignedIn();
		// The chat opens on scope 0, the teacher conversation, with the teacher's name as its
		// info. Dates use the year/month/day,hour:minute:second format.
		string screen = app.Run("click btnChat", "show");
		Assert.Contains("txtChatInfo \"Carla Mendes\"", screen);
		Assert.Contains("content_chat/0/txtChatMsg \"Yes, I will do it today.\"", screen);
		Assert.Contains("content_chat/0/chatDate \"2024/09/04,09:12:00\"", screen);
		Assert.Contains("content_chat/1/chatName \"Carla Mendes\"", screen);
		// With an empty input the send button is disabled; typing text enables it.
		Assert.Contains("btnSendChat [button, disabled]", screen);

		// Scope 1 is the class group chat; switching replaces the listed messages instead of
		// adding to them.
		screen = app.Run("select DropdownChat 1", "show");
		Assert.Contains("txtChatInfo \"7A Mathematics\"", screen);
		Assert.Contains("content_chat/2/txtChatMsg \"Welcome to 7A! Start with the Integers worksheets.\"", screen);
		Assert.DoesNotContain("Yes, I will do it today.", screen);

		Assert.Contains("btnSendChat [button] Send", app.Run("type InputFieldMessage Hello class", "show"));
		screen = app.Run("click btnSendChat", "show");
		// A sent message appears at once as a novaMsg row dated with the time only. After the chat
		// is reopened, it is loaded as row 0, the newest.
		Assert.Contains("content_chat/novaMsg/txtChatMsg \"Hello class\"", screen);
		Assert.Matches("novaMsg/chatDate \"\\d\\d:\\d\\d:\\d\\d\"", screen);
		Assert.Contains("btnSendChat [button, disabled]", screen);
		Assert.DoesNotContain("PanelChat", app.Run("click btnCloseChat", "show"));
		Assert.Contains("content_chat/0/txtChatMsg \"Hello class\"", app.Run("click btnChat", "show"));

		// Bruno, of the same class, reads it; Ana's chat with the teacher is not his.
		app.Run("click btnCloseChat", "click btnConfiguration", "click btnLogout");
		// Bruno's teacher scope holds his own conversation, so Ana's private message does not
		// appear in it.
		app.SignIn("bruno@example.com", "bruno123");
		app.Run("click btnChat");
		Assert.DoesNotContain("Yes, I will do it today.", app.Show());
		Assert.Contains("content_chat/0/txtChatMsg \"Hello class\"", app.Run("select DropdownChat 1", "show"));

		// the chat's refresh shows a new message, and each message once
		app.Get("upload_chat?msg=See+you+at+school&which_chat=TEACHER&id_user=3&id_group=1");
		// Waiting 10.5 seconds lets the chat's periodic refresh run and pick up the new message.
		string refreshed = app.Run("wait 10.5", "show");
		Assert.Contains("content_chat/0/txtChatMsg \"See you at school\"", refreshed);
		// Exactly one match shows the refresh does not append messages that are already listed.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(refreshed, "\"Hello class\""));
		Assert.Empty(Engine.errors);
	}

	// At the top of a long chat, the older messages are loaded above.
	[Fact]
	public void Chat_LoadsTheOlderMessagesAtTheTop()
	{
		using App app = AnaSignedIn();
		app.Run("click btnChat", "select DropdownChat 1");
		for (int i = 1; i <= 9; i++)
		{
			app.Run("type InputFieldMessage m" + i, "click btnSendChat");
		}
		string screen = app.Run("click btnCloseChat", "click btnChat", "show");
		// The first load ends before the welcome message, and the button for older messages is not
		// shown yet.
		Assert.Contains("content_chat/10/txtChatMsg \"I finished Integers - Beginner.\"", screen);
		Assert.DoesNotContain("Welcome to 7A!", screen);
		Assert.DoesNotContain("btnOldMsgs", screen);
		// Scrolling the chat scrollbar to 1, its top, shows the button that loads older messages.
		Assert.Contains("content_chat/btnOldMsgs [button]", app.Run("scroll ScrollbarChat 1", "show"));
		screen = app.Run("click btnOldMsgs", "show");
		Assert.Contains("content_chat/1/txtChatMsg \"Welcome to 7A! Start with the Integers worksheets.\"", screen);
		// A single match shows that loading older messages does not repeat the ones already
		// listed.
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(screen, "I finished Integers"));
		Assert.Empty(Engine.errors);
	}

	// The theme's worksheets are downloaded (not the blocked geocaching one) and the screen
	// is locked to them, also at the next start; a worksheet answered offline is kept (answer files and
	// the offline record with its points and rating) until the upload, which sends per worksheet its rating, then each answer followed by its points, and
	// clears the offline data; an answer file that cannot be read stops the upload and keeps the offline data.
	[Fact]
	public void Offline_DownloadsAnswersOfflineAndUploadsInOrder()
	{
		using App app = AnaSignedIn();
		StringWriter log = app.LogRequests();
		// Theme 1 of the 7th grade is Fractions; the offline button first asks for confirmation.
		string screen = app.Run("select themes_dropdown 1", "click btnOfflineMode", "show");
		Assert.Contains("confirmMsg \"Download these worksheets to work offline?\"", screen);
		screen = app.Run("click btnConfirm", "show");
		string worksheets = Path.Combine(app.Data, "worksheets");
		// Downloads go to app.Data/worksheets, with a worksheet_<id> folder holding question_<id>
		// files.
		Assert.True(File.Exists(Path.Combine(worksheets, "worksheet_7", "question_11")));
		Assert.False(Directory.Exists(Path.Combine(worksheets, "worksheet_8")));
		Assert.Contains("content_worksheet/Fractions - Beginner", screen);
		Assert.DoesNotContain("Fractions in the garden", screen);
		// The "progress/" pattern covers every child of the progress element, so none of them may
		// remain in offline mode.
		foreach (string hidden in new[] { "btn_avaliarOutros", "btn_geocaching", "btnRanking", "btnChat", "btnConfiguration", "progress/" })
		{
			Assert.DoesNotContain(hidden, screen);
		}
		Assert.Contains("btnOfflineMode [button]", screen);
		// The theme dropdown is locked, so the screen cannot move away from the downloaded
		// worksheets.
		Assert.False(app.Player.Find("themes_dropdown").GetComponent<Dropdown>().interactable);

		// A plain Restart reaches the worksheet screen without any wait, because the offline state
		// is restored from storage.
		app.Restart();
		Assert.Equal("choose_worksheet\n", app.Run("scene"));
		screen = app.Run("click Fractions - Beginner", "click btnA", "click btn_submit_points_mulchoice", "click navSelectAlinea/btnNext",
			"click btn_writeAnswer", "type IF_writeAnswer half of 3+3", "click btn_submitWriteAnswer", "show");
		Assert.Contains("textResponse \"half of 3+3\"", screen);
		// Submitting the points of the last item opens the star rating, which marks the worksheet
		// as finished.
		Assert.Contains("panel_rateStars", app.Run("type inputField_points 4", "click btn_submit_points_mulchoice", "show"));
		// Hovering over and then pressing the second star sets the rating to 2.
		app.Run("hover star2", "press star2", "click btn_submitStars");
		// Answers are saved as answer_<item id> files. The multiple choice file holds just the
		// letter.
		Assert.Equal("A", File.ReadAllText(Path.Combine(worksheets, "worksheet_7", "answer_17")));
		Assert.True(File.Exists(Path.Combine(worksheets, "worksheet_7", "answer_18")));
		// FichasOffline is a JSON string in PlayerPrefs holding a worksheets array; worksheet "7"
		// is picked out of it.
		JsonNode ws = JsonNode.Parse(Pref("FichasOffline"))["worksheets"].AsArray().First(w => (string)w["id_worksheet"] == "7");
		JsonNode choice = ws["questions"]["questions"][0]["alineas"][0], text = ws["questions"]["questions"][0]["alineas"][1];
		Assert.Equal("A", (string)choice["answerData"]["multiplechoicevalue"]);
		// The stored evaluation arguments already hold the points and the evaluation type, ready
		// to be sent during the upload.
		Assert.Contains("points=10&what_todo=SELF_EVALUATION", (string)choice["evalUrlArgs"]);
		Assert.Equal("WRITE", (string)text["answerData"]["what_type_open_answer"]);
		// Flags such as worksheet_completed and already_answered are stored as the string "true",
		// not as JSON booleans.
		Assert.Equal("true", (string)text["answerData"]["worksheet_completed"]);
		Assert.Contains("points=4&", (string)text["evalUrlArgs"]);
		Assert.Equal("true", (string)text["already_answered"]);
		Assert.StartsWith("upload_worksheet_rating?id_worksheet=7&id_user=1&rating=2", (string)ws["ratingUrlArgs"]);
		app.Run("click btnHome");
		// Nothing is uploaded while the app is offline.
		Assert.DoesNotContain("upload_", log.ToString());

		string answer = Path.Combine(worksheets, "worksheet_7", "answer_18");
		// Moving answer_18 away makes it unreadable, so the upload fails; Cancel keeps both the
		// PlayerPrefs record and the files.
		File.Move(answer, answer + ".away");
		Assert.Contains("confirmMsg \"The upload failed. Discard the offline work?\"", app.Run("click btnOfflineMode", "click btnConfirm", "show"));
		app.Run("click btnCancel");
		Assert.True(PlayerPrefs.HasKey("FichasOffline"));
		File.Move(answer + ".away", answer);
		screen = app.Run("click btnOfflineMode", "show");
		Assert.Contains("confirmMsg \"Send the answers given offline?\"", screen);
		screen = app.Run("click btnConfirm", "show");
		// Each upload line is reduced to its path and first parameter, plus the idalinea value
		// when one is present. A line containing
		// "/milageapp/upload_evaluation_points?iduseranswer=1&...&idalinea=17&..." becomes
		// "/milageapp/upload_evaluation_points?iduseranswer=1 17".
		string[] uploads = log.ToString().Split('\n').Where(l => l.Contains("/upload_")).Select(l => l.Split(' ')[1].Split('&')[0] + (l.Contains("idalinea=") ? " " + l.Split("idalinea=")[1].Split('&')[0] : "")).ToArray();
		Assert.Equal(new[] { "/milageapp/upload_worksheet_rating?id_worksheet=7", "/milageapp/upload_problem_resolution",
			"/milageapp/upload_evaluation_points?iduseranswer=1 17", "/milageapp/upload_problem_resolution",
			"/milageapp/upload_evaluation_points?iduseranswer=1 18" }, uploads);
		// The total rises from 16 to 30, that is by 14, the 10 points of item 17 plus the 4 points
		// of item 18.
		Assert.Contains("lbltotalPoints \"30\"", screen);
		Assert.Contains("btnRanking [button]", screen);
		Assert.Contains("Fractions in the garden", screen);
		Assert.True(app.Player.Find("themes_dropdown").GetComponent<Dropdown>().interactable);
		Assert.False(PlayerPrefs.HasKey("FichasOffline"));
		// A successful upload removes the offline record and the whole worksheets folder.
		Assert.False(Directory.Exists(worksheets));
		// The written answer was stored on the server URL-escaped, so it is decoded before being
		// compared.
		Assert.Equal("half of 3+3", WWW.UnEscapeURL(app.Get("get_resolution_image?iduser=1&idalinea=18&what_todo=OPENANSWER")));
		Assert.Empty(Engine.errors);
	}

	// With the server down, a download asks to try again or cancel, and cancel discards;
	// an upload that fails asks whether to discard the offline answers.
	[Fact]
	public void Offline_ServerDownAsksToTryAgainOrDiscard()
	{
		using App app = AnaSignedIn();
		app.StopServer();
		string screen = app.Run("click btnOfflineMode", "click btnConfirm", "show");
		Assert.Contains("confirmMsg \"Please check your internet connection and try again.\"", screen);
		Assert.Contains("btnConfirm [button] Try again", screen);
		Assert.Contains("btnCancel [button] Cancel", screen);
		// Try again with the server still down shows the same prompt with both buttons.
		Assert.Contains("btnCancel [button] Cancel", app.Run("click btnConfirm", "show"));
		screen = app.Run("click btnCancel", "show");
		Assert.Contains("confirmMsg \"Please check your internet connection and try again.\"", screen);
		// After Cancel the message stays with a single button, and nothing has been stored or
		// downloaded.
		Assert.DoesNotContain("btnCancel", screen);
		Assert.False(PlayerPrefs.HasKey("FichasOffline"));
		Assert.False(Directory.Exists(Path.Combine(app.Data, "worksheets")));

		app.StartServerAgain();
		// The first click dismisses the remaining message; the next two start the download and
		// confirm it, now that the server is back.
		app.Run("click btnConfirm", "click btnOfflineMode", "click btnConfirm");
		Assert.True(PlayerPrefs.HasKey("FichasOffline"));
		app.Restart();
		// One multiple choice answer is given offline, so there is offline work to upload.
		app.Run("click Integers - Beginner", "click navSelectQuestion/btnNext", "click btnC", "click btn_submit_points_mulchoice", "click btnHome");
		app.StopServer();
		screen = app.Run("click btnOfflineMode", "click btnConfirm", "show");
		Assert.Contains("confirmMsg \"The upload failed. Discard the offline work?\"", screen);
		Assert.Contains("btnConfirm [button] Yes", screen);
		Assert.Contains("btnCancel [button] No", screen);
		// The failed upload keeps the offline data until the question is answered.
		Assert.True(PlayerPrefs.HasKey("FichasOffline"));
		app.Run("click btnCancel");
		Assert.True(PlayerPrefs.HasKey("FichasOffline"));
		// The server is still stopped. The second Confirm therefore answers Yes to the failure
		// prompt, which discards the offline data.
		app.Run("click btnOfflineMode", "click btnConfirm", "click btnConfirm");
		Assert.False(PlayerPrefs.HasKey("FichasOffline"));
		Assert.False(Directory.Exists(Path.Combine(app.Data, "worksheets")));
		Assert.Empty(Engine.errors);
	}

	// Logout, the geocaching button and Escape
	[Fact]
	public void Logout_ForgetsTheSignIn_GeocachingOpensTheMap_EscapeQuits()
	{
		using App app = AnaSignedIn();
		Assert.Equal("geocaching\n", app.Run("click btn_geocaching", "scene"));
		app.Restart("choose_worksheet");
		// Escape on this screen sets the player's Quit flag.
		app.Run("key Escape");
		Assert.True(app.Player.Quit);
		app.Restart("choose_worksheet");
		Assert.Equal("login\n", app.Run("click btnConfiguration", "click btnLogout", "scene"));
		// Logout overwrites both stored credentials with the word "logout" instead of deleting the
		// keys.
		Assert.Equal("logout logout", Pref("user_email") + " " + Pref("user_password"));
		app.Restart();
		// With those values stored, the delayed start leads to the login scene instead of signing
		// in.
		Assert.Equal("login\n", app.Run("wait 3", "scene"));
		Assert.Empty(Engine.errors);
	}
}
