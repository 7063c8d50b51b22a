// Stand-in of the Unity engine: Object, GameObject, Component, Behaviour, MonoBehaviour and the
// Transform tree. Lifecycle calls, coroutines and destruction are run by Engine (Lifecycle.cs).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Objects, game objects, components and the transform tree, kept in memory, with lifecycle
	/// calls, destruction and invokes handed to Engine. Each new GameObject registers itself in
	/// Engine.roots, and Attach moves it between the roots and a parent's children. Tags are not
	/// checked against a project's tag list.
	/// </summary>
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public class Object
	{
		static int nextId;
		internal readonly int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }
		public override string ToString() => name + " (" + GetType().FullName + ")";

		static bool Dead(Object o) => (object)o == null || o.destroyed;
		public static bool operator ==(Object a, Object b) => Dead(a) ? Dead(b) : !Dead(b) && ReferenceEquals(a, b);
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => !Dead(o);

		public static void Destroy(Object obj) => Engine.ScheduleDestroy(obj);

		// A copy of a GameObject (or of a component's object, giving the copy's component): see Instantiate.cs.
		public static T Instantiate<T>(T original) where T : Object => (T)Cloner.Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Cloner.Instantiate(original, parent);
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool asset;
		bool active = true;
		readonly Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) : this(name, Type.EmptyTypes) { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			tr = new RectTransform();
			tr.go = this;
			this.components.Add(tr);
			Engine.roots.Add(this);
			foreach (Type t in components) AddComponent(t);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		/// <summary>
		/// Any string is taken as a tag here, while Unity throws a UnityException when a tag not
		/// defined in the project is set.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => active;
		public bool activeInHierarchy => !destroyed && active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
		// In a loaded scene, active in hierarchy: what gets lifecycle calls.
		internal bool Live => !asset && activeInHierarchy;

		public void SetActive(bool value)
		{
			if (active == value || destroyed) return;
			bool was = Live;
			active = value;
			Engine.LiveChanged(this, was);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (typeof(Transform).IsAssignableFrom(type)) return tr;
			Component c = (Component)Activator.CreateInstance(type, true);
			c.go = this;
			components.Add(c);
			Engine.Added(c);
			return c;
		}

		public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
		public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));
		public Component GetComponent(string type) => components.FirstOrDefault(c => !c.destroyed && c.GetType().Name == type);
		public T[] GetComponents<T>() => GetComponents(typeof(T)).Cast<T>().ToArray();
		public Component[] GetComponents(Type type) => components.Where(c => !c.destroyed && type.IsInstanceOfType(c)).ToArray();
		public T GetComponentInChildren<T>() => (T)(object)GetComponentInChildren(typeof(T), false);
		public T GetComponentInChildren<T>(bool includeInactive) => (T)(object)GetComponentInChildren(typeof(T), includeInactive);
		public Component GetComponentInChildren(Type type) => GetComponentInChildren(type, false);
		// As Unity: the object itself is searched whatever its active state; its children only when active (or includeInactive).
		public Component GetComponentInChildren(Type type, bool includeInactive) => GetComponent(type) ?? GetComponentsInChildren(type, includeInactive).FirstOrDefault();
		public T[] GetComponentsInChildren<T>() => GetComponentsInChildren(typeof(T), false).Cast<T>().ToArray();
		public T[] GetComponentsInChildren<T>(bool includeInactive) => GetComponentsInChildren(typeof(T), includeInactive).Cast<T>().ToArray();
		public Component[] GetComponentsInChildren(Type type) => GetComponentsInChildren(type, false);
		public Component[] GetComponentsInChildren(Type type, bool includeInactive)
		{
			List<Component> found = new List<Component>();
			Collect(this, type, includeInactive, found);
			return found.ToArray();
		}
		static void Collect(GameObject go, Type type, bool includeInactive, List<Component> found)
		{
			if (!includeInactive && !go.activeInHierarchy) return;
			found.AddRange(go.GetComponents(type));
			foreach (Transform child in go.tr.children.ToList()) Collect(child.gameObject, type, includeInactive, found);
		}
		public T GetComponentInParent<T>() => (T)(object)GetComponentInParent(typeof(T));
		public Component GetComponentInParent(Type type)
		{
			for (Transform t = tr; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(type) is Component c) return c;
			return null;
		}

		// Calls the method (with the value, or with no parameter) on every script of this object and
		// of its active children.
		public void BroadcastMessage(string method, SendMessageOptions options) => BroadcastMessage(method, null, options);
		public void BroadcastMessage(string method, object value, SendMessageOptions options)
		{
			bool any = false;
			foreach (Transform t in tr.SelfAndDescendants().ToList())
				if (t.gameObject.activeInHierarchy) any |= Engine.Message(t.gameObject, method, value);
			if (!any && options == SendMessageOptions.RequireReceiver) Debug.LogError("BroadcastMessage " + method + " has no receiver!");
		}

		// Active objects of the loaded scenes only: by name, or by path from a root ("a/b", "/Main Camera").
		public static GameObject Find(string name)
		{
			if (name.Contains("/"))
			{
				string[] parts = name.TrimStart('/').Split('/');
				foreach (GameObject root in Engine.Roots())
				{
					if (root.name != parts[0] || !root.activeInHierarchy) continue;
					Transform t = parts.Length == 1 ? root.tr : root.tr.Find(string.Join("/", parts.Skip(1)));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			return AllActive().FirstOrDefault(g => g.name == name);
		}
		/// <summary>
		/// A tag that no object carries gives null here, while Unity throws for a tag not defined
		/// in the project and gives null only for a defined tag on no active object.
		/// </summary>
		public static GameObject FindWithTag(string tag) => AllActive().FirstOrDefault(g => g.tag == tag);
		static IEnumerable<GameObject> AllActive() =>
			Engine.Roots().SelectMany(r => r.tr.SelfAndDescendants()).Select(t => t.gameObject).Where(g => g.activeInHierarchy);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go != null ? go.name : base.name; set { if (go != null) go.name = value; else base.name = value; } }
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public Component GetComponent(string type) => go.GetComponent(type);
		public T[] GetComponents<T>() => go.GetComponents<T>();
		public Component[] GetComponents(Type type) => go.GetComponents(type);
		public T GetComponentInChildren<T>() => go.GetComponentInChildren<T>();
		public T GetComponentInChildren<T>(bool includeInactive) => go.GetComponentInChildren<T>(includeInactive);
		public Component GetComponentInChildren(Type type) => go.GetComponentInChildren(type);
		public Component GetComponentInChildren(Type type, bool includeInactive) => go.GetComponentInChildren(type, includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
		public Component GetComponentInParent(Type type) => go.GetComponentInParent(type);
		public void BroadcastMessage(string method, SendMessageOptions options) => go.BroadcastMessage(method, options);
		public void BroadcastMessage(string method, object value, SendMessageOptions options) => go.BroadcastMessage(method, value, options);
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set
			{
				if (isEnabled == value) return;
				isEnabled = value;
				if (this is MonoBehaviour mb) Engine.EnabledChanged(mb);
			}
		}
		public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
	}

	public class MonoBehaviour : Behaviour
	{
		// Lifecycle state, kept by Engine.
		internal bool awoken, enableCalled, started;

		public static void print(object message) => Debug.Log(message);

		public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);

		public void Invoke(string methodName, float time) => Engine.invokes.Add(new Engine.Invocation(this, methodName, time, -1));
		public void InvokeRepeating(string methodName, float time, float repeatRate) =>
			Engine.invokes.Add(new Engine.Invocation(this, methodName, time, repeatRate));
		public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
		public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
	}

	public class Transform : Component, IEnumerable
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform parentTransform;
		public Vector3 localPosition { get; set; }
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent { get => parentTransform; set => SetParent(value, true); }
		public int childCount => children.Count;
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= children.Count) throw new UnityException("Transform child out of bounds");
			return children[index];
		}
		public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

		public void SetParent(Transform p) => SetParent(p, true);
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (p == parentTransform) return;
			for (Transform t = p; t != null; t = t.parentTransform)
				if (t == this) throw new UnityException("Cannot parent " + name + " under its own child");
			Vector3 wp = position, ws = lossyScale;
			GameObject g = gameObject;
			bool was = g.Live;
			Attach(p);
			if (worldPositionStays)
			{
				position = wp;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.LiveChanged(g, was);
		}
		// Moves this transform under p (or to the roots), with no lifecycle calls; under a prefab it
		// becomes part of the prefab.
		internal void Attach(Transform p)
		{
			GameObject g = gameObject;
			if (parentTransform != null) parentTransform.children.Remove(this);
			else Engine.roots.Remove(g);
			parentTransform = p;
			if (p != null)
			{
				p.children.Add(this);
				if (g.asset != p.gameObject.asset) foreach (Transform t in SelfAndDescendants()) t.gameObject.asset = p.gameObject.asset;
			}
			else if (!g.asset) Engine.roots.Add(g);
		}
		static float Div(float a, float b) => b == 0 ? a : a / b;

		public int GetSiblingIndex() => parentTransform != null ? parentTransform.children.IndexOf(this) : Engine.roots.IndexOf(gameObject);
		public void SetSiblingIndex(int index)
		{
			if (parentTransform == null)
			{
				if (!Engine.roots.Remove(gameObject)) return;
				Engine.roots.Insert(Mathf.Clamp(index, 0, Engine.roots.Count), gameObject);
				return;
			}
			List<Transform> s = parentTransform.children;
			s.Remove(this);
			s.Insert(Mathf.Clamp(index, 0, s.Count), this);
		}
		public void SetAsFirstSibling() => SetSiblingIndex(0);
		public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

		// A child by name, or by path "a/b" below this transform (inactive children too).
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				t = t.children.FirstOrDefault(c => c.name == part);
				if (t == null) return null;
			}
			return t;
		}
		internal IEnumerable<Transform> SelfAndDescendants()
		{
			yield return this;
			foreach (Transform c in children.ToList())
				foreach (Transform d in c.SelfAndDescendants()) yield return d;
		}

		// Positions go through the parents' scales and positions (rotation is kept but turns nothing).
		public Vector3 position
		{
			get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
			set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
		}
		public Quaternion rotation { get; set; } = Quaternion.identity;
		public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 local = Vector3.Scale(localScale, p) + localPosition;
			return parentTransform == null ? local : parentTransform.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (parentTransform != null) p = parentTransform.InverseTransformPoint(p);
			Vector3 v = p - localPosition;
			return new Vector3(Div(v.x, localScale.x), Div(v.y, localScale.y), Div(v.z, localScale.z));
		}
	}

	// Every GameObject of the stand-in has a RectTransform, with plain values: rect is sizeDelta
	// placed around the pivot.
	public class RectTransform : Transform
	{
		public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Rect rect => new Rect(-pivot.x * sizeDelta.x, -pivot.y * sizeDelta.y, sizeDelta.x, sizeDelta.y);
		public void GetWorldCorners(Vector3[] corners)
		{
			Rect r = rect;
			corners[0] = TransformPoint(new Vector3(r.x, r.y, 0));
			corners[1] = TransformPoint(new Vector3(r.x, r.y + r.height, 0));
			corners[2] = TransformPoint(new Vector3(r.x + r.width, r.y + r.height, 0));
			corners[3] = TransformPoint(new Vector3(r.x + r.width, r.y, 0));
		}
	}

	public class UnityException : Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
