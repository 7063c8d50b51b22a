// The scenes in code: what Unity keeps in the scene files, which cannot be written here.
// SceneKit holds the scene table and the steps every scene shares: making objects and UI
// controls with their default children (and the labels, buttons, inputs and panels the scene
// files share), wiring a control to the handler it calls, and the generic fill of the
// serialized fields that need no structure of their own.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public static class SceneKit
{
	// Every scene the scripts load; splash is the first.
	public static readonly Dictionary<string, Action> Table = new Dictionary<string, Action>
	{
		{ "splash", SignInScenes.Splash },
		{ "login", SignInScenes.Login },
		{ "registration", SignInScenes.Registration },
		{ "aderir_disciplina_ou_grupo", SignInScenes.JoinSubjectOrGroup },
		{ "choose_worksheet", WorksheetScene.Build },
		{ "play_questions", QuestionScenes.PlayQuestions },
		{ "camera", QuestionScenes.Camera },
		{ "VoiceRecorder", QuestionScenes.VoiceRecorder },
		{ "geocaching", GeocachingScene.Build },
	};

	public static void Register()
	{
		foreach (KeyValuePair<string, Action> scene in Table)
		{
			SceneManager.builders[scene.Key] = scene.Value;
		}
	}

	public static GameObject Obj(string name, GameObject parent, params Type[] components)
	{
		GameObject go = new GameObject(name);
		if (parent != null)
		{
			go.transform.SetParent(parent.transform, false);
		}
		foreach (Type type in components)
		{
			Component(go, type);
		}
		return go;
	}

	// A UI control as Unity's menu makes it: buttons, toggles and inputs get their child Text,
	// labelled with the control's name until a script sets it.
	public static T Control<T>(string name, GameObject parent) where T : Component
	{
		return (T)Control(typeof(T), Obj(name, parent));
	}

	public static Component Control(Type type, GameObject go)
	{
		Component c = Component(go, type);
		if (c is Button || c is Toggle)
		{
			Obj("Text", go, typeof(Text)).GetComponent<Text>().text = go.name;
		}
		else if (c is InputField)
		{
			InputField input = (InputField)c;
			input.textComponent = Obj("Text", go, typeof(Text)).GetComponent<Text>();
			Text placeholder = Obj("Placeholder", go, typeof(Text)).GetComponent<Text>();
			placeholder.text = go.name;
			input.placeholder = placeholder;
		}
		else if (c is Dropdown)
		{
			((Dropdown)c).captionText = Obj("Label", go, typeof(Text)).GetComponent<Text>();
		}
		return c;
	}

	static Component Component(GameObject go, Type type)
	{
		if (type == typeof(Transform) || type == typeof(RectTransform))
		{
			return go.transform;
		}
		Component c = go.GetComponent(type);
		return c != null ? c : go.AddComponent(type);
	}

	// Wires a control's event to a script's handler, as the scene file would.
	public static void On(UnityEventBase evt, UnityEngine.Object target, string method, object argument = null)
	{
		evt.AddPersistentListener(target, method, argument);
	}

	public static void Click(Button button, UnityEngine.Object target, string method, object argument = null)
	{
		button.onClick.AddPersistentListener(target, method, argument);
	}

	// A label: a Text of that name showing the text.
	public static Text Label(string name, GameObject parent, string text = "")
	{
		Text label = Obj(name, parent, typeof(Text)).GetComponent<Text>();
		label.text = text;
		return label;
	}

	// A button's caption: its Text, on its own object (TextButton) or its child.
	public static Text Caption(Button button)
	{
		return button.GetComponentInChildren<Text>(true);
	}

	// A button as Unity's menu makes it (with image, on an object that has its background Image
	// first), with its caption (none keeps its name) and wired to the handler it calls (if any).
	public static Button Button(string name, GameObject parent, string caption, UnityEngine.Object target, string method, object argument = null, bool image = false)
	{
		Button button = (Button)Control(typeof(Button), image ? Obj(name, parent, typeof(Image)) : Obj(name, parent));
		if (caption != null)
		{
			Caption(button).text = caption;
		}
		if (target != null)
		{
			Click(button, target, method, argument);
		}
		return button;
	}

	// An input field with its placeholder's text.
	public static InputField Input(string name, GameObject parent, string placeholder)
	{
		InputField input = Control<InputField>(name, parent);
		((Text)input.placeholder).text = placeholder;
		return input;
	}

	// A button whose graphic is its own caption Text, on the button's object.
	public static Button TextButton(string name, GameObject parent, string caption, UnityEngine.Object target, string method)
	{
		GameObject go = Obj(name, parent, typeof(Text), typeof(Button));
		Text text = go.GetComponent<Text>();
		text.text = caption;
		Button button = go.GetComponent<Button>();
		button.targetGraphic = text;
		Click(button, target, method);
		return button;
	}

	// The message panel with its confirm and cancel buttons, hidden until a message.
	public static confirmation Confirmation(GameObject parent)
	{
		GameObject go = Obj("confirmation", parent, typeof(Image), typeof(confirmation));
		confirmation confirm = go.GetComponent<confirmation>();
		confirm.confirmMsg = Label("confirmMsg", go);
		confirm.btnConfirm = TextButton("btnConfirm", go, "OK", confirm, "closePanel");
		confirm.btnCancel = TextButton("btnCancel", go, "Cancel", confirm, "closePanel");
		go.SetActive(false);
		return confirm;
	}

	// The progress panel of a download or upload (with image, on its background Image), hidden
	// until one starts.
	public static progress_Indicator Progress(string name, GameObject parent, bool image = false)
	{
		GameObject go = image ? Obj(name, parent, typeof(Image), typeof(progress_Indicator)) : Obj(name, parent, typeof(progress_Indicator));
		progress_Indicator progress = go.GetComponent<progress_Indicator>();
		progress.title = Label("title", go);
		progress.percento = Label("percento", go);
		progress.barra = Obj("barra", go, typeof(Scrollbar)).GetComponent<Scrollbar>();
		go.SetActive(false);
		return progress;
	}

	// The object every scene has with the LoadingEffect tag; its blocker is up while loading.
	public static LoadingEffect Loading(GameObject parent)
	{
		GameObject go = Obj("LoadingEffect", parent, typeof(LoadingEffect));
		go.tag = "LoadingEffect";
		LoadingEffect effect = go.GetComponent<LoadingEffect>();
		effect.blocker = Obj("blocker", go, typeof(Image));
		return effect;
	}

	// The generic fill: a null GameObject or Component field of a script gets the object of that
	// name (in the script's own tree first, then anywhere under the roots), or else a new child
	// of that name with that component. Scripts made that way are filled in their turn. Left
	// empty, as in the scene files: a field of no particular kind (abstract, or any Component),
	// which its script sets itself, and language's labels, which each scene sets for the labels
	// it has (those of the other scenes stay empty).
	public static void Fill(params GameObject[] roots)
	{
		Queue<MonoBehaviour> todo = new Queue<MonoBehaviour>();
		foreach (GameObject root in roots)
		{
			foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				todo.Enqueue(mb);
			}
		}
		while (todo.Count > 0)
		{
			MonoBehaviour mb = todo.Dequeue();
			if (mb is language)
			{
				continue;
			}
			foreach (FieldInfo field in SerializedFields(mb.GetType()))
			{
				Type type = field.FieldType;
				bool isObject = type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type);
				if (!isObject || type.IsAbstract || type == typeof(Component) || (UnityEngine.Object)field.GetValue(mb) != null)
				{
					continue;
				}
				GameObject go = Find(field.Name, mb.gameObject);
				if (go == null)
				{
					foreach (GameObject root in roots)
					{
						go = go != null ? go : Find(field.Name, root);
					}
				}
				bool made = go == null;
				if (made)
				{
					go = Obj(field.Name, mb.gameObject);
				}
				if (type == typeof(GameObject))
				{
					field.SetValue(mb, go);
					continue;
				}
				Component c = go.GetComponent(type);
				if (c == null)
				{
					c = made ? Control(type, go) : Component(go, type);
					if (c is MonoBehaviour)
					{
						todo.Enqueue((MonoBehaviour)c);
					}
				}
				field.SetValue(mb, c);
			}
		}
	}

	static IEnumerable<FieldInfo> SerializedFields(Type type)
	{
		for (; type != null && type.Assembly != typeof(MonoBehaviour).Assembly; type = type.BaseType)
		{
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if ((f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsDefined(typeof(NonSerializedAttribute), false))
				{
					yield return f;
				}
			}
		}
	}

	// An object by name under root, active or not (the root itself included).
	public static GameObject Find(string name, GameObject root)
	{
		if (root.name == name)
		{
			return root;
		}
		foreach (Transform child in root.GetComponentsInChildren<Transform>(true))
		{
			if (child.gameObject.name == name)
			{
				return child.gameObject;
			}
		}
		return null;
	}
}
