// Stand-in of the Unity engine: the UI controls of UnityEngine.UI as plain values and events
// (nothing is drawn or laid out).
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
	public class Graphic : UIBehaviour
	{
		public Color color { get; set; } = Color.white;
	}

	public class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic
	{
		string value = "";
		public string text { get => value; set => this.value = value ?? ""; }
		public TextAnchor alignment { get; set; }
	}

	public class Image : MaskableGraphic
	{
		public Sprite sprite { get; set; }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		Graphic target;
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = new ColorBlock { normalColor = Color.white };
		public Transition transition { get; set; } = Transition.ColorTint;
		/// <summary>The control's graphic; when none was set, the Graphic on the same object (as the editor sets it).</summary>
		public Graphic targetGraphic { get => target != null ? target : target = GetComponent<Graphic>(); set => target = value; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public virtual void Select() { }
	}

	public class Button : Selectable
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
	}

	public class Toggle : Selectable
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		/// <summary>Setting a different value fires onValueChanged.</summary>
		public bool isOn
		{
			get => on;
			set
			{
				if (on == value) return;
				on = value;
				onValueChanged.Invoke(on);
			}
		}
	}

	public class InputField : Selectable
	{
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }
		public enum ContentType { Standard, IntegerNumber }
		string value = "";
		public ContentType contentType { get; set; }
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public Graphic placeholder { get; set; }
		public Text textComponent { get; set; }

		/// <summary>The text is kept to the content type, char by char as Unity validates it (IntegerNumber: digits, a
		/// leading '-'). Setting a different text shows it in textComponent (placeholder hidden) and fires onValueChanged.</summary>
		public string text
		{
			get => value;
			set
			{
				string v = value ?? "";
				if (contentType == ContentType.IntegerNumber)
				{
					string kept = "";
					foreach (char c in v) if (char.IsAsciiDigit(c) || c == '-' && kept.Length == 0) kept += c;
					v = kept;
				}
				if (v == this.value) return;
				this.value = v;
				if (textComponent != null) textComponent.text = v;
				if (placeholder != null) placeholder.enabled = v.Length == 0;
				onValueChanged.Invoke(v);
			}
		}
		public void MoveTextEnd(bool shift) { }
	}

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text { get; set; }
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		int selected;
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public Text captionText { get; set; }

		/// <summary>Setting a different value (clamped to the options) fires onValueChanged; ignored while there are no options.</summary>
		public int value
		{
			get => selected;
			set
			{
				if (value == selected || options.Count == 0) return;
				selected = Mathf.Clamp(value, 0, options.Count - 1);
				RefreshShownValue();
				onValueChanged.Invoke(selected);
			}
		}

		public void RefreshShownValue()
		{
			if (captionText != null) captionText.text = options.Count > 0 ? options[Mathf.Clamp(selected, 0, options.Count - 1)].text ?? "" : "";
		}
		public void ClearOptions()
		{
			options.Clear();
			selected = 0;
			RefreshShownValue();
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float min, max = 1, current;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public float minValue { get => min; set { min = value; this.value = current; } }
		public float maxValue { get => max; set { max = value; this.value = current; } }
		/// <summary>Clamped to minValue..maxValue; a change fires onValueChanged.</summary>
		public float value
		{
			get => current;
			set
			{
				float v = Mathf.Clamp(value, Math.Min(min, max), Math.Max(min, max));
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	public class Scrollbar : Selectable
	{
		[Serializable] public class ScrollEvent : UnityEvent<float> { }
		float current, barSize = 0.2f;
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		public float size { get => barSize; set => barSize = Mathf.Clamp01(value); }
		public float value
		{
			get => current;
			set
			{
				float v = Mathf.Clamp01(value);
				if (v == current) return;
				current = v;
				onValueChanged.Invoke(v);
			}
		}
	}

	// The scroll position (0..1 a side, 1 = top). Setting it places the content in the view, as in
	// Unity (a content smaller than the view by its pivot). On an axis where the content
	// (× its scale) is larger than the view, moving the content changes it; on other axes it keeps
	// the value set. The vertical scrollbar follows it from the start. A change (or a
	// moved or scaled content) is reported by onValueChanged in the next LateUpdate, as Unity does;
	// a vertical scrollbar moved by a script moves the view. A scroll of the wheel moves by delta
	// pixels of the content's overflow.
	public class ScrollRect : UIBehaviour, IScrollHandler
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 position = new Vector2(0, 1), shown;
		float barShown;
		Vector3 contentShown, scaleShown;
		bool started;
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public Scrollbar verticalScrollbar { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition { get => new Vector2(Get(0), Get(1)); set { Set(0, value.x); Set(1, value.y); } }
		public float horizontalNormalizedPosition { get => Get(0); set => Set(0, value); }
		public float verticalNormalizedPosition { get => Get(1); set => Set(1, value); }

		// On an axis (0 = x): the view's lower edge, the content's lower edge and how much of the
		// content is hidden, in the view's space; false when the content does not overflow the view.
		bool Overflow(int axis, out RectTransform view, out float viewMin, out float contentMin, out float hidden)
		{
			view = viewport != null ? viewport : transform as RectTransform;
			viewMin = contentMin = hidden = 0;
			if (content == null) return false;
			Vector3[] corners = new Vector3[4];
			content.GetWorldCorners(corners);
			Vector3 a = view.InverseTransformPoint(corners[0]), b = view.InverseTransformPoint(corners[2]);
			Rect r = view.rect;
			viewMin = axis == 0 ? r.x : r.y;
			contentMin = axis == 0 ? Math.Min(a.x, b.x) : Math.Min(a.y, b.y);
			hidden = axis == 0 ? Math.Abs(b.x - a.x) - r.width : Math.Abs(b.y - a.y) - r.height;
			return hidden > 0.01f;
		}
		float Get(int axis) => Overflow(axis, out _, out float viewMin, out float contentMin, out float hidden)
			? (viewMin - contentMin) / hidden : axis == 0 ? position.x : position.y;
		void Set(int axis, float value)
		{
			if (float.IsNaN(value)) return; // Unity moves nothing then (0/0 from a content that fills the view)
			if (axis == 0) position.x = value; else position.y = value;
			Overflow(axis, out RectTransform view, out float viewMin, out float contentMin, out float hidden);
			if (content == null) return;
			// a content smaller than the view stands by its pivot, as in Unity's bounds padded to the view
			float shift = viewMin - (hidden < 0 ? (axis == 0 ? content.pivot.x : content.pivot.y) : value) * hidden - contentMin;
			content.position = view.TransformPoint(view.InverseTransformPoint(content.position) + (axis == 0 ? new Vector3(shift, 0, 0) : new Vector3(0, shift, 0)));
		}

		public virtual void OnScroll(PointerEventData data)
		{
			if (!IsActive()) return;
			RectTransform view = viewport != null ? viewport : transform as RectTransform;
			Vector2 overflow = content == null ? new Vector2(1, 1) : new Vector2(
				Math.Max(1, content.rect.width * content.localScale.x - view.rect.width), Math.Max(1, content.rect.height * content.localScale.y - view.rect.height));
			Vector2 d = data.scrollDelta;
			if (vertical && !horizontal) d = new Vector2(0, Math.Abs(d.x) > Math.Abs(d.y) ? d.x : d.y);
			Vector2 p = normalizedPosition + new Vector2(horizontal ? -d.x / overflow.x : 0, vertical ? d.y / overflow.y : 0);
			normalizedPosition = movementType == MovementType.Unrestricted ? p : new Vector2(Mathf.Clamp01(p.x), Mathf.Clamp01(p.y));
		}

		protected virtual void LateUpdate()
		{
			if (!started) { started = true; Remember(); if (verticalScrollbar != null) verticalScrollbar.value = shown.y; barShown = Bar; }
			if (verticalScrollbar != null && Bar != barShown) verticalNormalizedPosition = Bar;
			Vector2 now = normalizedPosition;
			if (now.x != shown.x || now.y != shown.y || content != null && (!content.localPosition.Equals(contentShown) || !content.localScale.Equals(scaleShown)))
			{
				if (verticalScrollbar != null) verticalScrollbar.value = now.y;
				onValueChanged.Invoke(now);
				Remember(); // what the listeners set is not reported again
			}
			barShown = Bar;
		}
		float Bar => verticalScrollbar != null ? verticalScrollbar.value : 0;
		void Remember()
		{
			shown = normalizedPosition;
			if (content != null) { contentShown = content.localPosition; scaleShown = content.localScale; }
		}
	}
}
