// Stand-in of the Unity engine: UnityEvents with runtime listeners and persistent calls (what a
// scene file wires), and the pointer events of UnityEngine.EventSystems with EventTrigger.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[Serializable]
		sealed class PersistentCall
		{
			public Object target;
			public string method;
			public object argument;
		}

		List<PersistentCall> persistentCalls = new List<PersistentCall>();

		/// <summary>
		/// The stand-in's own member: wires the event to target's method by name, as a scene file does.
		/// On Invoke (before the runtime listeners) the method is called with the fixed argument given
		/// here, else with the event's argument, else with no parameter. A destroyed target is skipped,
		/// an inactive one is called, as in Unity; a handler that is a coroutine is started as one.
		/// </summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null) =>
			persistentCalls.Add(new PersistentCall { target = target, method = methodName, argument = argument });

		protected void InvokePersistent(object arg, Type argType)
		{
			foreach (PersistentCall call in persistentCalls.ToList())
			{
				if (call.target == null) continue;
				MethodInfo m = Engine.FindMethod(call.target.GetType(), call.method, call.argument, call.argument == null ? argType : null);
				if (m == null)
				{
					Debug.LogError("UnityEvent: no method " + call.method + " on " + call.target);
					continue;
				}
				object result = Engine.Invoke(call.target, m, call.argument ?? arg);
				if (result is IEnumerator routine && call.target is MonoBehaviour b) b.StartCoroutine(routine);
			}
		}

		// The copy for Instantiate: persistent calls with their targets remapped, no runtime listeners.
		internal UnityEventBase CloneFor(Func<object, object> remap)
		{
			UnityEventBase copy = (UnityEventBase)Activator.CreateInstance(GetType(), true);
			copy.persistentCalls = persistentCalls.Select(c => new PersistentCall { target = (Object)remap(c.target), method = c.method, argument = c.argument }).ToList();
			return copy;
		}
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		readonly List<UnityAction> calls = new List<UnityAction>();
		public void AddListener(UnityAction call) => calls.Add(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke()
		{
			// The call list is taken before any call runs, as Unity does: a listener removed by an
			// earlier call (closePanel's RemoveAllListeners) still runs in this invocation.
			List<UnityAction> runtime = calls.ToList();
			InvokePersistent(null, null);
			foreach (UnityAction call in runtime) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void Invoke(T0 arg0)
		{
			List<UnityAction<T0>> runtime = calls.ToList();
			InvokePersistent(arg0, typeof(T0));
			foreach (UnityAction<T0> call in runtime) call(arg0);
		}
	}
}

namespace UnityEngine.EventSystems
{
	using UnityEngine.Events;

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour { }

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 scrollDelta { get; set; }
		public Camera enterEventCamera { get; set; }
	}

	public enum EventTriggerType
	{
		PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect,
		Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel,
	}

	// Calls the callbacks of its entries for the pointer events it gets.
	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IScrollHandler
	{
		[Serializable]
		public class TriggerEvent : UnityEvent<BaseEventData> { }

		[Serializable]
		public class Entry
		{
			public EventTriggerType eventID = EventTriggerType.PointerClick;
			public TriggerEvent callback = new TriggerEvent();
		}

		public List<Entry> triggers = new List<Entry>();

		void Execute(EventTriggerType id, BaseEventData data)
		{
			foreach (Entry e in triggers.ToList()) if (e.eventID == id) e.callback?.Invoke(data);
		}
		public virtual void OnPointerEnter(PointerEventData eventData) => Execute(EventTriggerType.PointerEnter, eventData);
		public virtual void OnPointerExit(PointerEventData eventData) => Execute(EventTriggerType.PointerExit, eventData);
		public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
		public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);
	}
}
