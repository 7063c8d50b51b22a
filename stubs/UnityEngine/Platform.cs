// Stand-in of the Unity engine: Application, PlayerPrefs (a JSON file in the data folder), Time,
// Debug (to standard error), Screen, Input with the location service, and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// Application, preferences, time, logging, screen and input, with fixed or Engine-supplied
	/// values in place of a device.
	/// </summary>
	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese,
		Finnish, French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian,
		Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish,
		Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
	}

	public static class Application
	{
		public static string persistentDataPath => Engine.dataPath;
		/// <summary>English unless a test or the player sets another.</summary>
		public static SystemLanguage systemLanguage { get; set; } = SystemLanguage.English;
		public static void Quit() => Engine.quitRequested = true;
	}

	// Kept in PlayerPrefs.json under the data folder, written on every change.
	public static class PlayerPrefs
	{
		static Dictionary<string, object> prefs;
		static string File => Path.Combine(Engine.dataPath, "PlayerPrefs.json");

		internal static void Unload() => prefs = null;

		static Dictionary<string, object> Prefs
		{
			get
			{
				if (prefs != null) return prefs;
				prefs = new Dictionary<string, object>();
				if (!System.IO.File.Exists(File)) return prefs;
				foreach (JsonProperty p in JsonDocument.Parse(System.IO.File.ReadAllText(File)).RootElement.EnumerateObject())
				{
					JsonProperty v = p.Value.EnumerateObject().First();
					prefs[p.Name] = v.Name == "int" ? v.Value.GetInt32() : (object)v.Value.GetString();
				}
				return prefs;
			}
		}

		/// <summary>
		/// Each change rewrites the whole file at once, while Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value)
		{
			Prefs[key] = value;
			Save();
		}

		public static void SetString(string key, string value) => Set(key, value ?? "");
		public static void SetInt(string key, int value) => Set(key, value);
		public static string GetString(string key) => GetString(key, "");
		public static string GetString(string key, string defaultValue) => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
		public static int GetInt(string key) => GetInt(key, 0);
		public static int GetInt(string key, int defaultValue) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
		public static bool HasKey(string key) => Prefs.ContainsKey(key);
		public static void DeleteKey(string key) { if (Prefs.Remove(key)) Save(); }

		public static void Save()
		{
			if (prefs == null) return;
			Directory.CreateDirectory(Engine.dataPath);
			var doc = prefs.ToDictionary(p => p.Key, p => new Dictionary<string, object> { [p.Value is int ? "int" : "string"] = p.Value });
			string tmp = File + ".tmp";
			System.IO.File.WriteAllText(tmp, JsonSerializer.Serialize(doc, new JsonSerializerOptions { WriteIndented = true }));
			System.IO.File.Move(tmp, File, true);
		}
	}

	public static class Time
	{
		public static float time => (float)Engine.time;
		public static float deltaTime => Engine.frameTime;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message == null ? "Null" : message.ToString());
		/// <summary>
		/// An error goes out as a plain line, like Log, while Unity marks it as an error.
		/// </summary>
		public static void LogError(object message) => Log(message);
		public static void LogException(Exception e) => Console.Error.WriteLine(e);
	}

	public static class Screen
	{
		/// <summary>
		/// A fixed portrait size, while Unity reports the real screen.
		/// </summary>
		public static int width => 1080;
		public static int height => 1920;
	}

	public enum KeyCode
	{
		None = 0, Backspace = 8, Return = 13, Escape = 27, Space = 32, Menu = 319,
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
	}

	// No touches; keys come from Engine.PressKey, the location from Engine.SetGps.
	public static class Input
	{
		public static readonly LocationService location = new LocationService();
		public static bool GetKeyDown(KeyCode key) => Engine.keysDown.Contains(key);
		public static Vector3 mousePosition => new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
		public static int touchCount => 0;
		public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
	}

	public enum LocationServiceStatus { Stopped, Initializing, Running, Failed }

	public struct LocationInfo
	{
		public float latitude { get; internal set; }
		public float longitude { get; internal set; }
	}

	// With no GPS set (Engine.SetGps) location is off: not enabled, status Failed.
	public class LocationService
	{
		bool running;
		public bool isEnabledByUser => Engine.gps != null;
		public LocationServiceStatus status =>
			Engine.gps == null ? LocationServiceStatus.Failed : running ? LocationServiceStatus.Running : LocationServiceStatus.Stopped;
		public LocationInfo lastData => running && Engine.gps != null ? Engine.gps.Value : default;
		/// <summary>
		/// Status goes straight to Running, while in Unity it passes through Initializing first.
		/// </summary>
		public void Start() => running = true;
		public void Stop() => running = false;
	}

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class HeaderAttribute : Attribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class SpaceAttribute : Attribute { public readonly float height; public SpaceAttribute(float height) { this.height = height; } }
	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }
}
