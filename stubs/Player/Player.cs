// The player stand-in's commands: what a user's taps and typing would do on the device, and the
// screen as text. The tests drive the scenes through this same code.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using Paroxe.PdfRenderer;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Drives the app from typed commands. Start resets the engine, points the saved server addresses
/// and the outside hosts at one server, and loads the first scene. Each Run line then becomes a
/// tap, typed text, pointer or scroll event, GPS fix, key or wait on an active object found by name
/// or path. After a command, Settle runs frames until web requests stop, so the next command sees
/// the finished screen. A PlayerException's message is written to the output as the reply, while
/// any other error is logged and the frames still run.
/// </summary>
public class Player
{
	readonly TextWriter output;
	public bool Quit => Engine.quitRequested;

	public Player(TextWriter output)
	{
		this.output = output;
	}

	// Sets the data folder, points the app's server setting and the outside services at the
	// given server, and loads the first scene.
	public void Start(string server, string data, string gps, string scene)
	{
		Engine.Reset();
		SceneKit.Register();
		if (data != null)
		{
			Directory.CreateDirectory(data);
			Engine.dataPath = System.IO.Path.GetFullPath(data);
		}
		if (server != null)
		{
			server = server.EndsWith("/") ? server : server + "/";
			PlayerPrefs.SetString("url_main_address", server + "milageapp/");
			PlayerPrefs.SetString("url_secondary_address", server + "milageapp/");
			PlayerPrefs.Save();
			foreach (string host in new[] { "www.google.com", "ip-api.com", "maps.googleapis.com" })
			{
				WWW.hosts[host] = server.TrimEnd('/');
			}
		}
		if (gps != null)
		{
			Gps(gps);
		}
		SceneManager.LoadScene(scene ?? "splash");
		Settle();
	}

	// Runs one command; after it, frames run until no web request is in flight.
	public void Run(string line)
	{
		line = line.Trim();
		if (line.Length == 0 || line.StartsWith("#"))
		{
			return;
		}
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		string rest = words.Length > 1 ? line.Substring(line.IndexOf(' ') + 1).Trim() : "";
		try
		{
			switch (words[0])
			{
				case "show": output.Write(Show()); return;
				case "scene": output.WriteLine(SceneManager.GetActiveScene().name); return;
				case "click": Click(rest); break;
				case "type": Type(words[1], words.Length > 2 ? rest.Substring(words[1].Length).TrimStart() : ""); break;
				case "select": Select(words[1], int.Parse(words[2])); break;
				case "toggle": Control<Toggle>(words[1]).isOn = words[2] == "on"; break;
				case "hover": Pointer(rest, "OnPointerEnter", EventTriggerType.PointerEnter); break;
				case "leave": Pointer(rest, "OnPointerExit", EventTriggerType.PointerExit); break;
				case "press": Pointer(rest, "OnPointerDown", EventTriggerType.PointerDown); break;
				case "scroll": Scroll(words[1], float.Parse(words[2], CultureInfo.InvariantCulture)); break;
				case "drag": Drag(rest.Substring(0, Math.Max(0, rest.LastIndexOf(' '))).Trim(), words[words.Length - 1]); break;
				case "files": if (!FileDialog.Answer(words.Skip(1).ToArray())) throw new PlayerException("no file dialog is open"); break;
				case "gps": Gps(rest); break;
				case "key": Engine.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), rest)); break;
				case "wait": Wait(float.Parse(rest, CultureInfo.InvariantCulture)); break;
				case "quit": Engine.quitRequested = true; return;
				default: output.WriteLine("unknown command: " + words[0]); return;
			}
		}
		catch (PlayerException e)
		{
			output.WriteLine(e.Message);
			return;
		}
		catch (Exception e)
		{
			// As Unity's event system does: a script's error is logged and the app goes on.
			UnityEngine.Debug.LogException(e is System.Reflection.TargetInvocationException && e.InnerException != null ? e.InnerException : e);
		}
		Settle();
	}

	void Click(string name)
	{
		Button button = Control<Button>(name);
		if (!button.interactable || !button.enabled)
		{
			throw new PlayerException(name + " cannot be pressed");
		}
		// The listeners are called directly, with no raycast, so a button hidden under another
		// object still takes the press; on a device, Unity's event system sends a tap only to the
		// topmost object under the finger.
		button.onClick.Invoke();
	}

	void Type(string name, string text)
	{
		InputField input = Control<InputField>(name);
		input.text = text;
		input.onEndEdit.Invoke(text);
	}

	void Select(string name, int index)
	{
		Dropdown dropdown = Control<Dropdown>(name);
		if (index < 0 || index >= dropdown.options.Count)
		{
			throw new PlayerException(name + " has no option " + index);
		}
		dropdown.value = index;
	}

	void Pointer(string name, string handler, EventTriggerType type)
	{
		GameObject go = Find(name);
		PointerEventData data = new PointerEventData(null);
		foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
		{
			if (mb is EventTrigger)
			{
				foreach (EventTrigger.Entry entry in ((EventTrigger)mb).triggers.Where(e => e.eventID == type))
				{
					entry.callback.Invoke(data);
				}
			}
			else
			{
				mb.GetType().GetMethod(handler, new[] { typeof(PointerEventData) })?.Invoke(mb, new object[] { data });
			}
		}
	}

	void Scroll(string name, float delta)
	{
		PointerEventData data = new PointerEventData(null);
		data.scrollDelta = new Vector2(0, delta);
		foreach (IScrollHandler handler in Find(name).GetComponents<MonoBehaviour>().OfType<IScrollHandler>())
		{
			handler.OnScroll(data);
		}
	}

	// A drag on the object by DX,DY screen points: BeginDrag, then its scroll view's content follows
	// the finger on the axes it scrolls, a frame reports the move to the listeners, then EndDrag.
	void Drag(string name, string delta)
	{
		string[] parts = delta.Split(',');
		if (name.Length == 0 || parts.Length != 2)
		{
			throw new PlayerException("drag NAME DX,DY");
		}
		Vector3 d = new Vector3(float.Parse(parts[0], CultureInfo.InvariantCulture), float.Parse(parts[1], CultureInfo.InvariantCulture), 0);
		ScrollRect scroll = Find(name).GetComponent<ScrollRect>();
		Pointer(name, "OnBeginDrag", EventTriggerType.BeginDrag);
		if (scroll != null && scroll.content != null && scroll.IsActive())
		{
			scroll.content.position = scroll.content.position + new Vector3(scroll.horizontal ? d.x : 0, scroll.vertical ? d.y : 0, 0);
		}
		AwaitRequests();
		Engine.Frame();
		Pointer(name, "OnEndDrag", EventTriggerType.EndDrag);
	}

	void Gps(string latLon)
	{
		string[] parts = latLon.Split(',');
		Engine.SetGps(double.Parse(parts[0], CultureInfo.InvariantCulture), double.Parse(parts[1], CultureInfo.InvariantCulture));
	}

	void Wait(float seconds)
	{
		for (float t = 0; t < seconds; t += Engine.frameTime)
		{
			AwaitRequests();
			Engine.Frame();
		}
	}

	// Frames run until no web request is in flight (three frames that make none and end with
	// none under way, at least one frame); the game clock stands still while a request is under way.
	public void Settle()
	{
		for (int quiet = 0; quiet < 3 && !Engine.quitRequested; )
		{
			AwaitRequests();
			int started = WWW.started;
			Engine.Frame();
			quiet = WWW.inFlight == 0 && WWW.started == started ? quiet + 1 : 0;
		}
	}

	static void AwaitRequests()
	{
		Stopwatch watch = Stopwatch.StartNew();
		while (WWW.inFlight > 0 && watch.ElapsedMilliseconds < 30000)
		{
			Thread.Sleep(1);
		}
	}

	T Control<T>(string name) where T : Component
	{
		T control = Find(name).GetComponent<T>();
		if (control == null)
		{
			throw new PlayerException(name + " is no " + typeof(T).Name);
		}
		return control;
	}

	// An active object by name or by its path from the scene root.
	public GameObject Find(string name)
	{
		foreach (GameObject go in Active())
		{
			if (go.name == name || Path(go) == name || Path(go).EndsWith("/" + name) && name.Contains("/"))
			{
				return go;
			}
		}
		throw new PlayerException("no active object " + name);
	}

	static IEnumerable<GameObject> Active()
	{
		foreach (GameObject root in Engine.Roots().ToList())
		{
			foreach (GameObject go in Tree(root))
			{
				yield return go;
			}
		}
	}

	static IEnumerable<GameObject> Tree(GameObject go)
	{
		if (go == null || !go.activeSelf)
		{
			yield break;
		}
		yield return go;
		for (int i = 0; i < go.transform.childCount; i++)
		{
			foreach (GameObject child in Tree(go.transform.GetChild(i).gameObject))
			{
				yield return child;
			}
		}
	}

	static string Path(GameObject go)
	{
		Transform parent = go.transform.parent;
		return parent == null ? go.name : Path(parent.gameObject) + "/" + go.name;
	}

	// The screen as text: every active object that shows something, a line each.
	public string Show()
	{
		StringBuilder screen = new StringBuilder();
		screen.AppendLine("[" + SceneManager.GetActiveScene().name + "]");
		foreach (GameObject go in Active())
		{
			string line = Describe(go);
			if (line != null)
			{
				screen.AppendLine(Path(go) + " " + line);
			}
		}
		return screen.ToString();
	}

	static string Describe(GameObject go)
	{
		Button button = go.GetComponent<Button>();
		if (button != null)
		{
			Text label = go.GetComponentInChildren<Text>();
			RawImage image = go.GetComponent<RawImage>();
			string size = image != null && image.texture != null ? " [image " + image.texture.width + "x" + image.texture.height + "]" : "";
			return "[button" + (button.interactable && button.enabled ? "" : ", disabled") + "] " + (label != null ? label.text : "") + size;
		}
		InputField input = go.GetComponent<InputField>();
		if (input != null)
		{
			return "[input" + (input.interactable ? "" : ", disabled") + "] \"" + input.text + "\"";
		}
		Dropdown dropdown = go.GetComponent<Dropdown>();
		if (dropdown != null)
		{
			return "[dropdown] " + (dropdown.captionText != null ? dropdown.captionText.text : "") + " {" + string.Join(" | ", dropdown.options.Select((o, i) => i + ": " + o.text)) + "}";
		}
		Toggle toggle = go.GetComponent<Toggle>();
		if (toggle != null)
		{
			return "[toggle " + (toggle.isOn ? "on" : "off") + "]";
		}
		Slider slider = go.GetComponent<Slider>();
		if (slider != null)
		{
			return "[slider " + slider.value.ToString(CultureInfo.InvariantCulture) + "]";
		}
		PDFViewer pdf = go.GetComponent<PDFViewer>();
		if (pdf != null && pdf.loadedBytes != null)
		{
			return "[pdf " + pdf.loadedBytes.Length + " bytes]";
		}
		RawImage raw = go.GetComponent<RawImage>();
		if (raw != null && raw.texture != null)
		{
			return "[image " + raw.texture.width + "x" + raw.texture.height + "]";
		}
		Text text = go.GetComponent<Text>();
		Transform parent = go.transform.parent;
		bool isLabel = parent != null && (parent.GetComponent<Button>() != null || parent.GetComponent<InputField>() != null || parent.GetComponent<Dropdown>() != null);
		if (text != null && !isLabel && !string.IsNullOrEmpty(text.text))
		{
			return "\"" + text.text + "\"";
		}
		return null;
	}
}

public class PlayerException : Exception
{
	public PlayerException(string message) : base(message)
	{
	}
}
