// The test fixture: the server stand-in in-process on a free port, a data folder of the test's
// own, and the scenes driven by the player's commands.
using System;
using System.IO;
using Server;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class App : IDisposable
{
	public readonly AppServer Server;
	public readonly string Data;
	public readonly Player Player;
	readonly StringWriter screen = new StringWriter();
	readonly StringWriter mail = new StringWriter();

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

	// Starts the app again on the same data folder, as a user reopening it.
	public void Restart(string scene = "splash", string gps = null) => Player.Start(Server.BaseUrl, Data, gps, scene);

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
