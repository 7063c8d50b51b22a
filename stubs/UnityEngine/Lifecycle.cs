// Stand-in of the Unity engine: the frame loop (Engine, the stand-in's control surface), the
// lifecycle calls, coroutines, Invoke, destruction, 2D trigger overlaps and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal MonoBehaviour owner;
		internal object wait;
		internal int readyFrame;
		internal double resumeAt;
		internal bool endOfFrame, done, finished;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current => null;
		public bool MoveNext() => keepWaiting;
		public virtual void Reset() { }
	}

	public static class Engine
	{
		// ---- control surface ----
		public static float frameTime = 1f / 30f;
		public static bool quitRequested;
		/// <summary>The last exceptions (up to 100) the scripts threw in lifecycle calls, coroutines and messages; each is also logged.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		static string data;
		public static string dataPath
		{
			get => data ??= System.IO.Path.Combine(System.IO.Path.GetTempPath(), "UnityEngineStandIn");
			set { data = value; PlayerPrefs.Unload(); }
		}

		public static GameObject Prefab(string name)
		{
			GameObject go = new GameObject(name);
			roots.Remove(go);
			go.asset = true;
			return go;
		}

		public static List<GameObject> Roots() => roots.Where(r => !r.destroyed).ToList();

		public static void PressKey(KeyCode key) => keysPending.Add(key);

		public static void SetGps(double lat, double lon) => gps = new LocationInfo { latitude = (float)lat, longitude = (float)lon };

		public static void Reset()
		{
			foreach (GameObject r in roots.ToList()) foreach (Transform t in r.transform.SelfAndDescendants()) Kill(t.gameObject);
			roots.Clear();
			behaviours.Clear();
			coroutines.Clear();
			colliders.Clear();
			invokes.Clear();
			destroyQueue.Clear();
			overlaps.Clear();
			keysPending.Clear();
			keysDown.Clear();
			gps = null;
			Input.location.Stop();
			WebCamTexture.playing.Clear();
			time = 0;
			frameCount = 0;
			pendingScene = null;
			sceneName = "";
			quitRequested = false;
			errors.Clear();
			PlayerPrefs.Unload();
		}

		public static void Frame()
		{
			keysDown.Clear();
			keysDown.UnionWith(keysPending);
			keysPending.Clear();
			RunStarts();
			CallRunning(h => h.Update);
			RunInvokes();
			for (int i = 0, n = coroutines.Count; i < n; i++)
			{
				Coroutine c = coroutines[i];
				if (!c.done && !c.endOfFrame && Ready(c)) Step(c);
			}
			// OnTriggerEnter2D is sent here, after Update and the coroutines resumed by it. Unity
			// sends trigger messages from its physics step, which runs before Update.
			Triggers();
			CallRunning(h => h.LateUpdate);
			CallRunning(h => h.OnGUI);
			for (int i = 0, n = coroutines.Count; i < n; i++)
			{
				Coroutine c = coroutines[i];
				if (!c.done && c.endOfFrame) { c.endOfFrame = false; Step(c); }
			}
			ProcessDestroys();
			if (pendingScene != null) LoadNow();
			keysDown.Clear();
			behaviours.RemoveAll(b => b.destroyed);
			coroutines.RemoveAll(c => c.done);
			colliders.RemoveAll(c => c.destroyed);
			time += frameTime;
			frameCount++;
		}

		// ---- state ----
		// behaviours, coroutines and colliders only grow during a frame; the destroyed and done are
		// dropped at its end.
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<CircleCollider2D> colliders = new List<CircleCollider2D>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		static readonly List<Object> destroyQueue = new List<Object>();
		internal static readonly HashSet<KeyCode> keysPending = new HashSet<KeyCode>(), keysDown = new HashSet<KeyCode>();
		internal static LocationInfo? gps;
		internal static double time;
		internal static int frameCount;
		internal static bool building;
		internal static string pendingScene, sceneName = "";

		// ---- lifecycle ----
		internal sealed class HookSet { public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnGUI, OnDisable, OnDestroy; }
		static readonly Dictionary<Type, HookSet> hookCache = new Dictionary<Type, HookSet>();
		static HookSet Hooks(MonoBehaviour b)
		{
			Type t = b.GetType();
			if (!hookCache.TryGetValue(t, out HookSet h))
				hookCache[t] = h = new HookSet
				{
					Awake = Hook(t, "Awake"), OnEnable = Hook(t, "OnEnable"), Start = Hook(t, "Start"), Update = Hook(t, "Update"),
					LateUpdate = Hook(t, "LateUpdate"), OnGUI = Hook(t, "OnGUI"), OnDisable = Hook(t, "OnDisable"), OnDestroy = Hook(t, "OnDestroy"),
				};
			return h;
		}
		static MethodInfo Hook(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(name, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (m != null) return m;
			}
			return null;
		}

		static bool Running(MonoBehaviour b) => !b.destroyed && b.enableCalled && b.started;

		// Calls a lifecycle method on the behaviours running now (those added meanwhile are not started yet).
		static void CallRunning(Func<HookSet, MethodInfo> hook)
		{
			for (int i = 0, n = behaviours.Count; i < n; i++)
			{
				MonoBehaviour b = behaviours[i];
				if (Running(b)) Call(b, hook(Hooks(b)));
			}
		}

		internal static void Added(Component c)
		{
			if (c is CircleCollider2D collider) colliders.Add(collider);
			if (!(c is MonoBehaviour b)) return;
			behaviours.Add(b);
			if (!building && c.gameObject.Live) Wake(b);
		}

		static void Wake(MonoBehaviour b)
		{
			if (b.destroyed || !b.gameObject.Live) return;
			if (!b.awoken)
			{
				b.awoken = true;
				Call(b, Hooks(b).Awake);
			}
			if (b.enabled && !b.enableCalled && !b.destroyed && b.gameObject.Live)
			{
				b.enableCalled = true;
				Call(b, Hooks(b).OnEnable);
			}
		}

		static void Disable(MonoBehaviour b)
		{
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Call(b, Hooks(b).OnDisable);
		}

		// Awake/OnEnable for every component of a tree that is live now, in hierarchy order.
		internal static void ActivateTree(GameObject go)
		{
			if (!go.Live) return;
			foreach (Component c in go.components.ToList()) if (c is MonoBehaviour b) Wake(b);
			foreach (Transform child in go.transform.children.ToList()) if (child.gameObject.activeSelf) ActivateTree(child.gameObject);
		}

		internal static void LiveChanged(GameObject go, bool was)
		{
			if (building) return;
			bool now = go.Live;
			if (now && !was) ActivateTree(go);
			else if (was && !now)
			{
				foreach (Transform t in go.transform.SelfAndDescendants())
					foreach (Component c in t.gameObject.components.ToList()) if (c is MonoBehaviour b) Disable(b);
				StopCoroutines(c => !c.owner.gameObject.Live);
			}
		}

		internal static void EnabledChanged(MonoBehaviour b)
		{
			if (building || !b.awoken || b.gameObject == null || !b.gameObject.Live) return;
			if (b.enabled) Wake(b);
			else Disable(b);
		}

		static void RunStarts()
		{
			for (int pass = 0; pass < 100; pass++)
			{
				List<MonoBehaviour> due = behaviours.Where(b => !b.destroyed && b.enableCalled && !b.started).ToList();
				if (due.Count == 0) return;
				foreach (MonoBehaviour b in due)
				{
					if (b.destroyed || !b.enableCalled || b.started) continue;
					b.started = true;
					if (Call(b, Hooks(b).Start) is IEnumerator routine) StartCoroutine(b, routine);
				}
			}
		}

		// Calls a script method the way the engine does: an exception is logged, and the frame goes on.
		internal static object Call(object target, MethodInfo m, object arg = null)
		{
			if (m == null) return null;
			try
			{
				return Invoke(target, m, arg);
			}
			catch (Exception e)
			{
				Report(e);
				return null;
			}
		}

		static void Report(Exception e)
		{
			if (errors.Count == 100) errors.RemoveAt(0);
			errors.Add(e);
			Debug.LogException(e);
		}

		// Reflection call with the script's own exception (not the reflection wrapper).
		internal static object Invoke(object target, MethodInfo m, object arg)
		{
			ParameterInfo[] ps = m.GetParameters();
			object[] args = ps.Length == 0 ? null : new[] { Convert(arg, ps[0].ParameterType) };
			try
			{
				return m.Invoke(target, args);
			}
			catch (TargetInvocationException e) when (e.InnerException != null)
			{
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				throw;
			}
		}

		static object Convert(object arg, Type type)
		{
			if (arg == null || type.IsInstanceOfType(arg)) return arg;
			if (arg is IConvertible && typeof(IConvertible).IsAssignableFrom(type)) return System.Convert.ChangeType(arg, type, System.Globalization.CultureInfo.InvariantCulture);
			return arg;
		}

		// A method by name for BroadcastMessage, Invoke and persistent calls: with one parameter that takes
		// the value when one is given, else with none.
		static readonly Dictionary<(Type, string, Type), MethodInfo> methodCache = new Dictionary<(Type, string, Type), MethodInfo>();
		internal static MethodInfo FindMethod(Type t, string name, object value, Type argType = null)
		{
			argType ??= value?.GetType();
			if (methodCache.TryGetValue((t, name, argType), out MethodInfo found)) return found;
			MethodInfo none = null, one = null;
			for (Type k = t; k != null && (one == null || none == null); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				{
					if (m.Name != name) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 0) none ??= m;
					else if (ps.Length == 1 && argType != null && (ps[0].ParameterType.IsAssignableFrom(argType) || Fits(argType, ps[0].ParameterType))) one ??= m;
				}
			return methodCache[(t, name, argType)] = one ?? none;
		}
		static bool Fits(Type from, Type to) => from.IsPrimitive && to.IsPrimitive && from != typeof(bool) && to != typeof(bool);

		internal static bool Message(GameObject go, string method, object value)
		{
			bool any = false;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
			{
				MethodInfo m = FindMethod(b.GetType(), method, value);
				if (m == null || b.destroyed) continue;
				any = true;
				if (Call(b, m, value) is IEnumerator routine) StartCoroutine(b, routine);
			}
			return any;
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			if (routine == null) throw new NullReferenceException("routine is null");
			if (owner.gameObject == null || !owner.gameObject.Live)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine { routine = routine, owner = owner };
			coroutines.Add(c);
			Step(c);
			return c;
		}

		internal static void StopCoroutines(Func<Coroutine, bool> which)
		{
			foreach (Coroutine c in coroutines) if (!c.done && which(c)) c.done = true;
		}

		static bool Ready(Coroutine c)
		{
			switch (c.wait)
			{
				case WaitForSeconds _: return time >= c.resumeAt - 1e-9;
				case CustomYieldInstruction y: return !y.keepWaiting;
				case Coroutine child: return child.finished;
				default: return frameCount >= c.readyFrame;
			}
		}

		// Runs a coroutine to its next yield and notes what it waits for.
		static void Step(Coroutine c)
		{
			while (!c.done)
			{
				if (c.owner.destroyed || !c.owner.gameObject.Live) { c.done = true; return; }
				bool more;
				try
				{
					more = c.routine.MoveNext();
				}
				catch (Exception e)
				{
					Report(e);
					c.done = true;
					return;
				}
				if (c.done) return;
				if (!more)
				{
					c.done = c.finished = true;
					foreach (Coroutine w in c.waiters.ToList()) if (!w.done && w.wait == c) Step(w);
					return;
				}
				object y = c.wait = c.routine.Current;
				switch (y)
				{
					case WaitForSeconds w: c.resumeAt = time + w.seconds; return;
					case WaitForEndOfFrame _: c.endOfFrame = true; return;
					case Coroutine child:
						if (child.finished) continue;
						child.waiters.Add(c);
						return;
					case CustomYieldInstruction _:
						// looked at from the next frame on: a request finishes between frames, so
						// when a coroutine goes on never hangs on how fast the server answered
						return;
					case IEnumerator nested:
						Coroutine n = StartCoroutine(c.owner, nested);
						c.wait = n;
						if (n == null || n.finished) continue;
						n.waiters.Add(c);
						return;
					default: c.readyFrame = frameCount + 1; return;
				}
			}
		}

		internal sealed class Invocation
		{
			public readonly MonoBehaviour owner;
			public readonly string method;
			public double at;
			public readonly float repeat;
			public Invocation(MonoBehaviour owner, string method, float delay, float repeat)
			{
				this.owner = owner;
				this.method = method;
				at = time + delay;
				this.repeat = repeat;
			}
		}

		static void RunInvokes()
		{
			foreach (Invocation i in invokes.ToList())
			{
				if (i.owner.destroyed) { invokes.Remove(i); continue; }
				if (time < i.at - 1e-9 || !i.owner.gameObject.Live) continue;
				if (i.repeat < 0) invokes.Remove(i);
				else i.at = Math.Max(i.at + Math.Max(i.repeat, frameTime), time + frameTime / 2);
				MethodInfo m = FindMethod(i.owner.GetType(), i.method, null);
				if (m == null) Debug.LogError("Trying to Invoke method: " + i.owner.GetType().Name + "." + i.method + " couldn't be called.");
				else if (Call(i.owner, m) is IEnumerator routine) StartCoroutine(i.owner, routine);
			}
		}

		// ---- destruction ----
		internal static void ScheduleDestroy(Object obj)
		{
			if ((object)obj != null && !obj.destroyed) destroyQueue.Add(obj);
		}

		// OnDestroy may destroy more; those go in the same frame.
		static void ProcessDestroys()
		{
			for (int pass = 0; pass < 100 && destroyQueue.Count > 0; pass++)
			{
				List<Object> due = destroyQueue.ToList();
				destroyQueue.Clear();
				foreach (Object obj in due) DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if ((object)obj == null || obj.destroyed) return;
			if (obj is GameObject go)
			{
				List<GameObject> tree = go.transform.SelfAndDescendants().Select(t => t.gameObject).ToList();
				if (go.Live) foreach (GameObject g in tree) foreach (Component c in g.components.ToList()) if (c is MonoBehaviour b) Disable(b);
				foreach (GameObject g in tree)
					foreach (Component c in g.components.ToList())
						if (c is MonoBehaviour b && b.awoken && !b.destroyed) Call(b, Hooks(b).OnDestroy);
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				roots.Remove(go);
				foreach (GameObject g in tree) Kill(g);
			}
			else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
			else if (obj is Component comp)
			{
				if (comp is MonoBehaviour b)
				{
					Disable(b);
					if (b.awoken) Call(b, Hooks(b).OnDestroy);
				}
				comp.destroyed = true;
				comp.gameObject.components.Remove(comp);
				StopCoroutines(c => c.owner == comp);
			}
			else obj.destroyed = true;
		}

		static void Kill(GameObject g)
		{
			g.destroyed = true;
			foreach (Component c in g.components) c.destroyed = true;
			StopCoroutines(c => c.owner.gameObject == g);
			invokes.RemoveAll(i => i.owner.gameObject == g);
		}

		// ---- 2D triggers ----
		static readonly HashSet<(int, int)> overlaps = new HashSet<(int, int)>();

		/// <summary>
		/// Only entries are reported. A pair that starts to overlap gets OnTriggerEnter2D on both
		/// objects, but unlike Unity no OnTriggerStay2D or OnTriggerExit2D is ever sent. No
		/// Rigidbody2D is needed for a pair to count, and circles are the only shape tested.
		/// </summary>
		static void Triggers()
		{
			// Most scenes have no collider: no walk through their objects then.
			if (!colliders.Exists(c => !c.destroyed && c.enabled && c.gameObject.Live))
			{
				overlaps.Clear();
				return;
			}
			List<CircleCollider2D> all = Roots().SelectMany(r => r.GetComponentsInChildren<CircleCollider2D>())
				.Where(c => c.enabled && c.gameObject.Live).ToList();
			HashSet<(int, int)> now = new HashSet<(int, int)>();
			List<(CircleCollider2D, CircleCollider2D)> entered = new List<(CircleCollider2D, CircleCollider2D)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					CircleCollider2D a = all[i], b = all[j];
					if (a.gameObject == b.gameObject) continue;
					if ((a.WorldCenter - b.WorldCenter).magnitude > a.WorldRadius + b.WorldRadius) continue;
					(int, int) key = a.id < b.id ? (a.id, b.id) : (b.id, a.id);
					now.Add(key);
					if (!overlaps.Contains(key)) entered.Add((a, b));
				}
			overlaps.Clear();
			overlaps.UnionWith(now);
			foreach ((CircleCollider2D a, CircleCollider2D b) in entered)
			{
				if (!a.destroyed && !b.destroyed) Message(a.gameObject, "OnTriggerEnter2D", b);
				if (!a.destroyed && !b.destroyed) Message(b.gameObject, "OnTriggerEnter2D", a);
			}
		}

		// ---- scenes ----
		internal static void LoadNow()
		{
			string name = pendingScene;
			pendingScene = null;
			foreach (GameObject r in roots.ToList()) DestroyNow(r);
			destroyQueue.RemoveAll(d => d.destroyed);
			sceneName = name;
			building = true;
			try
			{
				SceneManager.builders[name]();
			}
			finally
			{
				building = false;
			}
			foreach (GameObject r in roots.ToList()) ActivateTree(r);
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		public string name { get; internal set; }
	}

	public static class SceneManager
	{
		/// <summary>Scene name → the code that creates the scene's objects (filled by src/Scenes).</summary>
		public static Dictionary<string, Action> builders = new Dictionary<string, Action>();

		// The load happens at the end of the current frame.
		public static void LoadScene(string sceneName)
		{
			// A name with no builder throws ArgumentException at the call. Unity instead logs an
			// error for a scene missing from the build settings and goes on.
			if (sceneName == null || !builders.ContainsKey(sceneName))
				throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings (no builder)");
			Engine.pendingScene = sceneName;
		}
		/// <summary>
		/// The mode is ignored, so an Additive load acts like Single and destroys every root of the
		/// current scene. Unity keeps the loaded scenes and adds the new one.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode) => LoadScene(sceneName);
		public static Scene GetActiveScene() => new Scene { name = Engine.sceneName };
	}
}
