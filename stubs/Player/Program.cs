// The player stand-in: it does the engine's part of starting the app. It loads the scenes of
// src/Scenes, runs the frames and takes the user's taps and typing as typed commands, one a
// line on standard input. The screen (`show`) goes to standard output, the scripts' log to
// standard error.
using System;

public static class Program
{
	public static int Main(string[] args)
	{
		string server = null, data = null, gps = null, scene = "splash";
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			switch (args[i])
			{
				case "--server": server = args[i + 1]; break;
				case "--data": data = args[i + 1]; break;
				case "--gps": gps = args[i + 1]; break;
				case "--scene": scene = args[i + 1]; break;
				default: Console.Error.WriteLine("unknown option " + args[i]); return 2;
			}
		}
		Player player = new Player(Console.Out);
		player.Start(server, data, gps, scene);
		string line;
		while (!player.Quit && (line = Console.ReadLine()) != null)
		{
			player.Run(line);
		}
		return 0;
	}
}
