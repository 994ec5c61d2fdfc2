// Stand-in for UnityEngine.UI and the canvas: plain state that keeps what is set, with events that fire
// when invoked or when a value changes. Nothing is drawn.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
    public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

    public class RectOffset
    {
        public int left, right, top, bottom;
        public RectOffset() { }
        public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
        public int horizontal { get { return left + right; } }
        public int vertical { get { return top + bottom; } }
    }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
        public float planeDistance = 100f;
        public float scaleFactor = 1f;
    }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        public Color color = Color.white;
        public bool raycastTarget = true;
        public Material material;
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Text : MaskableGraphic
    {
        string _text = string.Empty;
        public virtual string text { get { return _text; } set { _text = value ?? string.Empty; } }
        public TextAnchor alignment;
        public int fontSize = 14;
        public Font font;
        public bool supportRichText = true;
        /// <summary>One line of fontSize per text line (no glyph layout here).</summary>
        public float preferredHeight { get { return (_text.Split('\n').Length) * fontSize * 1.2f; } }
        /// <summary>
        /// Width is the longest line's character count times fontSize, with no font metrics, unlike
        /// Unity, which measures the laid-out glyphs of the font.
        /// </summary>
        public float preferredWidth { get { float w = 0; foreach (string l in _text.Split('\n')) w = System.Math.Max(w, l.Length * fontSize); return w; } }
    }

    public class Image : MaskableGraphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }
        public Sprite sprite;
        public Type type;
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
    {
        public bool interactable = true;
        public bool IsInteractable() { return interactable && enabled && gameObject.activeInHierarchy; }
        public virtual void OnPointerDown(PointerEventData eventData) { }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        public ButtonClickedEvent onClick = new ButtonClickedEvent();
        /// <summary>
        /// Any pointer button clicks here, since eventData is ignored, unlike Unity's Button, which
        /// presses only on the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) onClick.Invoke(); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        /// <summary>
        /// As with Button, the pointer button is not checked, so any button flips the toggle, where
        /// Unity's Toggle reacts only to the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsInteractable()) isOn = !isOn; }
        public class ToggleEvent : UnityEvent<bool> { }
        public ToggleEvent onValueChanged = new ToggleEvent();
        public ToggleGroup group;
        bool _isOn;
        /// <summary>In a group, turning one on turns the others off, and the last one on stays on unless the
        /// group allows switching off.</summary>
        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value) return;
                Toggle[] others = group == null ? new Toggle[0] : System.Array.FindAll(
                    group.transform.root.gameObject.GetComponentsInChildren<Toggle>(true), t => t != this && t.group == group);
                if (!value && group != null && !group.allowSwitchOff && !System.Array.Exists(others, t => t.isOn)) return;
                _isOn = value;
                if (value) foreach (Toggle t in others) t.isOn = false;
                onValueChanged.Invoke(value);
            }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }
        public SliderEvent onValueChanged = new SliderEvent();
        public float minValue = 0f;
        public float maxValue = 1f;
        float _value;
        public float value
        {
            get { return _value; }
            set
            {
                float v = value < minValue ? minValue : (value > maxValue ? maxValue : value);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }
    }

    public class Scrollbar : Selectable
    {
        /// <summary>
        /// A plain field: setting it neither clamps to 0..1 nor fires an event, unlike Unity's
        /// Scrollbar, whose value setter clamps and invokes onValueChanged.
        /// </summary>
        public float value;
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        /// <summary>
        /// The drag handlers are empty, so dragging never moves content and onValueChanged never
        /// fires, unlike Unity's ScrollRect.
        /// </summary>
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        public ScrollRectEvent onValueChanged = new ScrollRectEvent();
        public RectTransform content;
        public bool vertical = true;
        public bool horizontal = true;
    }

    public class InputField : Selectable
    {
        public Graphic placeholder;
        public int characterLimit;
        string _text = string.Empty;
        public string text
        {
            get { return _text; }
            set { _text = value == null ? string.Empty : (characterLimit > 0 && value.Length > characterLimit ? value.Substring(0, characterLimit) : value); }
        }
        protected void Awake()
        {
            // Fills placeholder from a child named Placeholder when none is set and this object
            // has no Text, which Unity's InputField does not do: it uses only the assigned
            // reference.
            if (placeholder == null && gameObject.GetComponentNoCreate(typeof(Text)) == null && transform.Find("Placeholder") != null)
                placeholder = transform.Find("Placeholder").GetComponent<Text>();
        }
    }

    public class LayoutElement : UIBehaviour
    {
        public float minWidth = -1, minHeight = -1, preferredWidth = -1, preferredHeight = -1, flexibleWidth = -1, flexibleHeight = -1;
        public bool ignoreLayout;
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        public RectOffset padding = new RectOffset();
        public TextAnchor childAlignment;

        internal static float preferredHeightOf(Transform t)
        {
            LayoutElement le = t.gameObject.GetComponentNoCreate(typeof(LayoutElement)) as LayoutElement;
            if (le != null && le.preferredHeight >= 0) return le.preferredHeight;
            Text text = t.gameObject.GetComponentNoCreate(typeof(Text)) as Text;
            if (text != null) return text.preferredHeight;
            LayoutGroup g = t.gameObject.GetComponentNoCreate(typeof(LayoutGroup)) as LayoutGroup;
            if (g is HorizontalOrVerticalLayoutGroup) return ((HorizontalOrVerticalLayoutGroup)g).preferredHeight;
            return ((RectTransform)t).sizeDelta.y;
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        public float spacing;
        public bool childForceExpandWidth = true, childForceExpandHeight = true;
        /// <summary>Vertical: the children's preferred heights, spacing and padding; horizontal: the tallest child.</summary>
        public float preferredHeight
        {
            get
            {
                float h = 0; int n = 0;
                foreach (Transform c in transform)
                {
                    if (!c.gameObject.activeSelf) continue;
                    float ch = preferredHeightOf(c);
                    if (this is VerticalLayoutGroup) h += ch; else h = System.Math.Max(h, ch);
                    n++;
                }
                if (this is VerticalLayoutGroup && n > 1) h += spacing * (n - 1);
                return h + padding.vertical;
            }
        }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }
    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }
        public Vector2 cellSize = new Vector2(100, 100);
        public Vector2 spacing;
        public Constraint constraint;
        public int constraintCount = 2;
    }

    /// <summary>
    /// Only holds its settings and never sets the canvas's scaleFactor, unlike Unity, where the
    /// scaler derives it from the screen size and these settings.
    /// </summary>
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize, ScaleWithScreenSize, ConstantPhysicalSize }
        public enum ScreenMatchMode { MatchWidthOrHeight, Expand, Shrink }
        public ScaleMode uiScaleMode;
        public Vector2 referenceResolution = new Vector2(800, 600);
        public ScreenMatchMode screenMatchMode;
        public float referencePixelsPerUnit = 100f;
        public float scaleFactor = 1f;
    }
}
