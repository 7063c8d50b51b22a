// Stand-in of the Unity engine: the UI controls of UnityEngine.UI as plain values and events
// (nothing is drawn or laid out).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }
	public enum HorizontalWrapMode { Wrap, Overflow }
	public enum VerticalWrapMode { Truncate, Overflow }

	public class Font : Object { }
	public class Material : Object { }

	public class Graphic : UIBehaviour
	{
		public virtual Color color { get; set; } = Color.white;
		public bool raycastTarget { get; set; } = true;
		public virtual Material material { get; set; }
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();
		public virtual void SetAllDirty() { }
		public virtual void SetVerticesDirty() { }
		public virtual void SetLayoutDirty() { }
		public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }
	}

	public class MaskableGraphic : Graphic
	{
		public bool maskable { get; set; } = true;
	}

	public class Text : MaskableGraphic
	{
		string value = "";
		public virtual string text { get => value; set => this.value = value ?? ""; }
		public Font font { get; set; }
		public int fontSize { get; set; } = 14;
		public FontStyle fontStyle { get; set; }
		public TextAnchor alignment { get; set; }
		public bool supportRichText { get; set; } = true;
		public bool resizeTextForBestFit { get; set; }
		public float lineSpacing { get; set; } = 1;
		public HorizontalWrapMode horizontalOverflow { get; set; }
		public VerticalWrapMode verticalOverflow { get; set; }
		// A rough measure: half the font size a character, the font size a line.
		public float preferredWidth => value.Split('\n').Max(l => l.Length) * fontSize * 0.5f;
		public float preferredHeight => value.Split('\n').Length * fontSize * lineSpacing;
	}

	public class Image : MaskableGraphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }
		public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }
		float fill = 1;
		public Sprite sprite { get; set; }
		public Sprite overrideSprite { get => sprite; set => sprite = value; }
		public Type type { get; set; }
		public FillMethod fillMethod { get; set; } = FillMethod.Radial360;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
		public bool fillClockwise { get; set; } = true;
		public int fillOrigin { get; set; }
		public bool preserveAspect { get; set; }
		public void SetNativeSize() { }
	}

	public class RawImage : MaskableGraphic
	{
		public Texture texture { get; set; }
		public Texture mainTexture => texture;
		public Rect uvRect { get; set; } = new Rect(0, 0, 1, 1);
		public void SetNativeSize() { if (texture != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height); }
	}

	public struct ColorBlock
	{
		public Color normalColor { get; set; }
		public Color highlightedColor { get; set; }
		public Color pressedColor { get; set; }
		public Color selectedColor { get; set; }
		public Color disabledColor { get; set; }
		public float colorMultiplier { get; set; }
		public float fadeDuration { get; set; }
		public static ColorBlock defaultColorBlock => new ColorBlock
		{
			normalColor = Color.white, highlightedColor = new Color(0.96f, 0.96f, 0.96f), pressedColor = new Color(0.78f, 0.78f, 0.78f),
			selectedColor = new Color(0.96f, 0.96f, 0.96f), disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f), colorMultiplier = 1, fadeDuration = 0.1f,
		};
	}

	public class Selectable : UIBehaviour
	{
		public enum Transition { None, ColorTint, SpriteSwap, Animation }
		Graphic target;
		public bool interactable { get; set; } = true;
		public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
		public Transition transition { get; set; } = Transition.ColorTint;
		/// <summary>The control's graphic; when none was set, the Graphic on the same object (as the editor sets it).</summary>
		public Graphic targetGraphic { get => target != null ? target : target = GetComponent<Graphic>(); set => target = value; }
		public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
		public virtual bool IsInteractable() => interactable;
		public virtual void Select() { }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) onClick.Invoke(); }
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		bool on;
		public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
		public Graphic graphic { get; set; }
		public ToggleGroup group { get; set; }
		public bool isOn { get => on; set => Set(value, true); }
		public void SetIsOnWithoutNotify(bool value) => Set(value, false);

		void Set(bool value, bool notify)
		{
			if (on == value) return;
			if (!value && group != null && !group.allowSwitchOff && group.ActiveToggles().All(t => t == this)) return;
			on = value;
			if (value && group != null) foreach (Toggle t in group.ActiveToggles().Where(t => t != this).ToList()) t.isOn = false;
			if (notify) onValueChanged.Invoke(on);
		}
		public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
	}

	public class ToggleGroup : UIBehaviour
	{
		public bool allowSwitchOff { get; set; }
		public IEnumerable<Toggle> ActiveToggles() => FindObjectsOfType<Toggle>().Where(t => t.group == this && t.isOn);
		public bool AnyTogglesOn() => ActiveToggles().Any();
		public void SetAllTogglesOff() { foreach (Toggle t in ActiveToggles().ToList()) t.isOn = false; }
	}

	public class InputField : Selectable
	{
		public enum ContentType { Standard, Autocorrected, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Password, Pin, Custom }
		public enum InputType { Standard, AutoCorrect, Password }
		public enum LineType { SingleLine, MultiLineSubmit, MultiLineNewline }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[Serializable] public class SubmitEvent : UnityEvent<string> { }

		string value = "";
		public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
		public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
		public Graphic placeholder { get; set; }
		public Text textComponent { get; set; }
		public ContentType contentType { get; set; }
		public InputType inputType { get; set; }
		public LineType lineType { get; set; }
		public TouchScreenKeyboardType keyboardType { get; set; }
		public int characterLimit { get; set; }
		public bool readOnly { get; set; }
		public bool isFocused => false;
		public int caretPosition { get; set; }

		/// <summary>Setting a different text fires onValueChanged and shows it in textComponent.</summary>
		public string text
		{
			get => value;
			set
			{
				string v = value ?? "";
				if (characterLimit > 0 && v.Length > characterLimit) v = v.Substring(0, characterLimit);
				if (v == this.value) return;
				this.value = v;
				ForceLabelUpdate();
				onValueChanged.Invoke(v);
			}
		}
		public void ForceLabelUpdate()
		{
			if (textComponent != null) textComponent.text = contentType == ContentType.Password || inputType == InputType.Password ? new string('*', value.Length) : value;
			if (placeholder != null) placeholder.enabled = value.Length == 0;
		}
		public void ActivateInputField() { }
		public void DeactivateInputField() { }
		public void MoveTextEnd(bool shift) { }
	}

	public enum TouchScreenKeyboardType { Default, ASCIICapable, NumbersAndPunctuation, URL, NumberPad, PhonePad, NamePhonePad, EmailAddress }

	public class Dropdown : Selectable
	{
		[Serializable]
		public class OptionData
		{
			public string text { get; set; }
			public Sprite image { get; set; }
			public OptionData() { }
			public OptionData(string text) { this.text = text; }
			public OptionData(Sprite image) { this.image = image; }
			public OptionData(string text, Sprite image) { this.text = text; this.image = image; }
		}
		[Serializable] public class DropdownEvent : UnityEvent<int> { }

		int selected;
		public List<OptionData> options { get; set; } = new List<OptionData>();
		public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
		public Text captionText { get; set; }
		public Image captionImage { get; set; }
		public Text itemText { get; set; }
		public Image itemImage { get; set; }
		public RectTransform template { get; set; }

		/// <summary>Setting a different value (clamped to the options) fires onValueChanged; ignored while there are no options.</summary>
		public int value { get => selected; set => Set(value, true); }
		public void SetValueWithoutNotify(int input) => Set(input, false);
		void Set(int v, bool notify)
		{
			if (v == selected || options.Count == 0) return;
			selected = Mathf.Clamp(v, 0, options.Count - 1);
			RefreshShownValue();
			if (notify) onValueChanged.Invoke(selected);
		}

		public void RefreshShownValue()
		{
			OptionData shown = options.Count > 0 ? options[Mathf.Clamp(selected, 0, options.Count - 1)] : null;
			if (captionText != null) captionText.text = shown?.text ?? "";
			if (captionImage != null) captionImage.sprite = shown?.image;
		}
		public void ClearOptions()
		{
			options.Clear();
			selected = 0;
			RefreshShownValue();
		}
		public void AddOptions(List<OptionData> add) { options.AddRange(add); RefreshShownValue(); }
		public void AddOptions(List<string> add) => AddOptions(add.Select(s => new OptionData(s)).ToList());
		public void AddOptions(List<Sprite> add) => AddOptions(add.Select(s => new OptionData(s)).ToList());
		public void Show() { }
		public void Hide() { }
	}

	public class Slider : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		float min, max = 1, current;
		bool whole;
		public SliderEvent onValueChanged { get; set; } = new SliderEvent();
		public Direction direction { get; set; }
		public RectTransform fillRect { get; set; }
		public RectTransform handleRect { get; set; }
		public float minValue { get => min; set { min = value; Set(current, true); } }
		public float maxValue { get => max; set { max = value; Set(current, true); } }
		public bool wholeNumbers { get => whole; set { whole = value; Set(current, true); } }
		/// <summary>Clamped to minValue..maxValue; a change fires onValueChanged.</summary>
		public float value { get => current; set => Set(value, true); }
		public float normalizedValue { get => max == min ? 0 : (current - min) / (max - min); set => this.value = Mathf.Lerp(min, max, value); }
		public void SetValueWithoutNotify(float input) => Set(input, false);
		void Set(float v, bool notify)
		{
			v = Mathf.Clamp(v, Math.Min(min, max), Math.Max(min, max));
			if (whole) v = Mathf.Round(v);
			if (v == current) return;
			current = v;
			if (notify) onValueChanged.Invoke(v);
		}
	}

	public class Scrollbar : Selectable
	{
		public enum Direction { LeftToRight, RightToLeft, BottomToTop, TopToBottom }
		[Serializable] public class ScrollEvent : UnityEvent<float> { }
		float current, barSize = 0.2f;
		public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
		public Direction direction { get; set; }
		public int numberOfSteps { get; set; }
		public RectTransform handleRect { get; set; }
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

	// The scroll position is a plain value; a change is reported by onValueChanged in the next
	// LateUpdate, as Unity does.
	public class ScrollRect : UIBehaviour
	{
		public enum MovementType { Unrestricted, Elastic, Clamped }
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
		Vector2 position = new Vector2(0, 1);
		Vector2? reported;
		public RectTransform content { get; set; }
		public RectTransform viewport { get; set; }
		public bool horizontal { get; set; } = true;
		public bool vertical { get; set; } = true;
		public MovementType movementType { get; set; } = MovementType.Elastic;
		public bool inertia { get; set; } = true;
		public float elasticity { get; set; } = 0.1f;
		public float decelerationRate { get; set; } = 0.135f;
		public float scrollSensitivity { get; set; } = 1;
		public Scrollbar horizontalScrollbar { get; set; }
		public Scrollbar verticalScrollbar { get; set; }
		public Vector2 velocity { get; set; }
		public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
		public Vector2 normalizedPosition { get => position; set => position = value; }
		public float horizontalNormalizedPosition { get => position.x; set => position = new Vector2(value, position.y); }
		public float verticalNormalizedPosition { get => position.y; set => position = new Vector2(position.x, value); }
		public void StopMovement() => velocity = Vector2.zero;

		protected virtual void LateUpdate()
		{
			if (reported == null) reported = position;
			if (reported.Value.x == position.x && reported.Value.y == position.y) return;
			reported = position;
			if (horizontalScrollbar != null) horizontalScrollbar.value = position.x;
			if (verticalScrollbar != null) verticalScrollbar.value = position.y;
			onValueChanged.Invoke(position);
		}
	}

	public static class LayoutRebuilder
	{
		public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
		public static void MarkLayoutForRebuild(RectTransform rect) { }
	}
}
