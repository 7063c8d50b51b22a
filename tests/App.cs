// The test fixture: the server stand-in in-process on a free port, a data folder of the test's
// own, and the scenes driven by the player's commands.
using System;
using System.IO;
using System.Net.Http;
using Server;
using SimpleJSON;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class App : IDisposable
{
	public AppServer Server { get; private set; }
	public readonly string Data;
	public readonly Player Player;
	readonly StringWriter screen = new StringWriter();
	readonly StringWriter mail = new StringWriter();
	static readonly HttpClient http = new HttpClient();

	public App(string scene = "splash", string gps = null, string data = null, AppServer server = null)
	{
		Server = server ?? AppServer.Start(0);
		Server.Mail = mail;
		Data = data ?? Path.Combine(Path.GetTempPath(), "apptest-" + Guid.NewGuid().ToString("N"));
		Player = new Player(screen);
		Player.Start(Server.BaseUrl, Data, gps, scene);
	}

	// Runs the commands and gives back what they printed.
	public string Run(params string[] commands)
	{
		screen.GetStringBuilder().Clear();
		foreach (string command in commands)
		{
			Player.Run(command);
		}
		return screen.ToString();
	}

	public string Show() => Player.Show();

	// The login scene's sign-in: e-mail, password, the button; gives back what the commands printed.
	public string SignIn(string email, string password) =>
		Run("type t_InputField_email " + email, "type t_InputField_password " + password, "click t_Button_entrar");

	// The preferences a sign-in through the login scene saves (the user's record, the credentials,
	// the labels), for a start straight into a later scene; gives back the server's sign-in reply.
	public string SaveSignIn(string email, string password)
	{
		string reply = Get("refresh_form_subjects?email=" + email + "&pass=" + password);
		JSONNode teacher = JSON.Parse(reply)["teacher"];
		PlayerPrefs.SetString("recebeDados", reply);
		PlayerPrefs.SetString("TeacherData", teacher.ToString());
		PlayerPrefs.SetString("current_id_user", teacher["id_teacher"]);
		PlayerPrefs.SetString("is_student", teacher["is_student"]);
		PlayerPrefs.SetString("user_email", email);
		PlayerPrefs.SetString("user_password", password);
		PlayerPrefs.SetString("langData", Get("translate_language?language=English"));
		return reply;
	}

	// A GET of the app's server API (path under milageapp/).
	public string Get(string path) => http.GetStringAsync(Server.BaseUrl + "milageapp/" + path).Result;

	// A component of an active object, by name or path.
	public T Find<T>(string name) => Player.Find(name).GetComponent<T>();

	// Starts the app again on the same data folder, as a user reopening it.
	public void Restart(string scene = "splash", string gps = null) => Player.Start(Server.BaseUrl, Data, gps, scene);

	// The server goes down, as with no connection; StartServerAgain brings it back on the same port
	// (with its seeded state).
	public void StopServer() => Server.Stop();

	public void StartServerAgain()
	{
		TextWriter log = Server.Log;
		Server = AppServer.Start(Server.Port);
		Server.Mail = mail;
		Server.Log = log;
	}

	// From now on the server logs each request (method, path and query) to the writer given back,
	// also after StartServerAgain.
	public StringWriter LogRequests()
	{
		StringWriter log = new StringWriter();
		Server.Log = log;
		return log;
	}

	public string Mail => mail.ToString();

	public void Dispose()
	{
		Engine.Reset();
		Server.Stop();
		if (Directory.Exists(Data))
		{
			Directory.Delete(Data, true);
		}
	}
}
