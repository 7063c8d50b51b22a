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
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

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
		/// On Invoke the method is called with no parameter, with the event's argument, or with the
		/// fixed argument given here. A destroyed target is skipped, as in Unity.
		/// </summary>
		public void AddPersistentListener(Object target, string methodName, object argument = null) =>
			persistentCalls.Add(new PersistentCall { target = target, method = methodName, argument = argument });

		public int GetPersistentEventCount() => persistentCalls.Count;
		public Object GetPersistentTarget(int index) => persistentCalls[index].target;
		public string GetPersistentMethodName(int index) => persistentCalls[index].method;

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
		public void RemoveListener(UnityAction call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke()
		{
			InvokePersistent(null, null);
			foreach (UnityAction call in calls.ToList()) call();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) => calls.Add(call);
		public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
		public void RemoveAllListeners() => calls.Clear();
		public void Invoke(T0 arg0)
		{
			InvokePersistent(arg0, typeof(T0));
			foreach (UnityAction<T0> call in calls.ToList()) call(arg0);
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
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
		public GameObject currentSelectedGameObject { get; private set; }
		public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
		public bool IsPointerOverGameObject() => false;
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
		public bool used { get; private set; }
		public void Use() => used = true;
		public GameObject selectedObject { get; set; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton { Left, Right, Middle }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public Vector2 scrollDelta { get; set; }
		public InputButton button { get; set; }
		public int clickCount { get; set; } = 1;
		public int pointerId { get; set; }
		public bool dragging { get; set; }
		public GameObject pointerEnter { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public Camera enterEventCamera { get; set; }
		public Camera pressEventCamera { get; set; }
	}

	public enum EventTriggerType
	{
		PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected, Select, Deselect,
		Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel,
	}

	public class EventTrigger : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler,
		IPointerClickHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IScrollHandler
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
		public virtual void OnPointerUp(PointerEventData eventData) => Execute(EventTriggerType.PointerUp, eventData);
		public virtual void OnPointerClick(PointerEventData eventData) => Execute(EventTriggerType.PointerClick, eventData);
		public virtual void OnBeginDrag(PointerEventData eventData) => Execute(EventTriggerType.BeginDrag, eventData);
		public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
		public virtual void OnEndDrag(PointerEventData eventData) => Execute(EventTriggerType.EndDrag, eventData);
		public virtual void OnScroll(PointerEventData eventData) => Execute(EventTriggerType.Scroll, eventData);
	}
}
