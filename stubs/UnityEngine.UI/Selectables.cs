// Stand-in for Unity UI's controls (UnityEngine.UI Selectable, Button, Toggle, Slider, InputField, ScrollRect): they keep
// their values, raise their events when a value changes, and answer the pointer events the host sends.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct SpriteState
    {
        public Sprite pressedSprite { get; set; }
    }

    [RequireComponent(typeof(RectTransform))]
    public class Selectable : UIBehaviour
    {
        Graphic _targetGraphic;
        public bool interactable { get; set; } = true;
        /// <summary>The graphic set on it, or (as the editor sets it) the graphic on the same object.</summary>
        public Graphic targetGraphic { get => _targetGraphic != null ? _targetGraphic : _targetGraphic = GetComponent<Graphic>(); set => _targetGraphic = value; }
        public Image image { get => targetGraphic as Image; set => targetGraphic = value; }
        public SpriteState spriteState { get; set; }
        /// <summary>
        /// This stub checks only the interactable flag; Unity's IsInteractable also returns false
        /// when a parent CanvasGroup disallows interaction.
        /// </summary>
        public virtual bool IsInteractable() => interactable;
        /// <summary>Whether a left click reaches this control now.</summary>
        internal bool Clickable(PointerEventData eventData) => eventData.button == PointerEventData.InputButton.Left && IsActive() && IsInteractable();
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent _onClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => _onClick; set => _onClick = value; }
        public virtual void OnPointerClick(PointerEventData eventData) { if (Clickable(eventData)) onClick.Invoke(); }
    }

    public class Toggle : Selectable, IPointerClickHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }
        bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();
        public bool isOn { get => _isOn; set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); } }
        public virtual void OnPointerClick(PointerEventData eventData) { if (Clickable(eventData)) isOn = !isOn; }
    }

    public class Slider : Selectable, IPointerDownHandler, IDragHandler
    {
        public class SliderEvent : UnityEvent<float> { }
        float _minValue, _maxValue = 1f, _value;
        SliderEvent _onValueChanged = new SliderEvent();
        public SliderEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
        public float minValue { get => _minValue; set { _minValue = value; Set(_value); } }
        public float maxValue { get => _maxValue; set { _maxValue = value; Set(_value); } }
        /// <summary>Kept between minValue and maxValue; onValueChanged is raised when it changes.</summary>
        public float value { get => _value; set => Set(value); }
        void Set(float input)
        {
            var v = Mathf.Clamp(input, _minValue, _maxValue);
            if (v == _value) return;
            _value = v;
            onValueChanged.Invoke(v);
        }
        public virtual void OnPointerDown(PointerEventData eventData) { if (Clickable(eventData)) MoveTo(eventData.position); }
        public virtual void OnDrag(PointerEventData eventData) { if (Clickable(eventData)) MoveTo(eventData.position); }
        /// <summary>The pointer's place along the slider's width, from left to right, sets the value (the canvas's
        /// points are the screen's).</summary>
        void MoveTo(Vector2 screen)
        {
            var rect = (RectTransform)transform;
            value = Mathf.Lerp(_minValue, _maxValue, Mathf.InverseLerp(rect.rect.xMin, rect.rect.xMax, rect.InverseTransformPoint(screen).x));
        }
    }

    public class InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        string _text = "";
        OnChangeEvent _onValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
        /// <summary>
        /// The text is stored as given; Unity's InputField cuts it to characterLimit and applies
        /// its character validation before storing it.
        /// </summary>
        public string text { get => _text; set { value ??= ""; if (_text == value) return; _text = value; onValueChanged.Invoke(value); } }
    }

    /// <summary>Scrolls its content over its viewport (or itself). onValueChanged is raised with the normalized
    /// position when the position is set, dragged, or the content is moved by other code (seen in LateUpdate).</summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public class ScrollRectEvent : UnityEvent<Vector2> { }
        ScrollRectEvent _onValueChanged = new ScrollRectEvent();
        Vector2? _previous;
        public RectTransform content { get; set; }
        public RectTransform viewport { get; set; }
        public bool horizontal { get; set; } = true;
        public bool vertical { get; set; } = true;
        public bool inertia { get; set; } = true;
        public ScrollRectEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }

        RectTransform View => viewport != null ? viewport : transform as RectTransform;

        // The content's and the view's extents along an axis, in the view's space.
        (float contentMin, float contentSize, float viewMin, float viewSize) Extents(int axis)
        {
            var view = View;
            var min = view.InverseTransformPoint(content.TransformPoint(content.rect.min));
            var max = view.InverseTransformPoint(content.TransformPoint(content.rect.max));
            return (min[axis], max[axis] - min[axis], view.rect.min[axis], view.rect.size[axis]);
        }

        float GetNormalized(int axis)
        {
            if (content == null) return 0f;
            var (contentMin, contentSize, viewMin, viewSize) = Extents(axis);
            if (contentSize <= viewSize) return viewMin > contentMin ? 1f : 0f;
            return (viewMin - contentMin) / (contentSize - viewSize);
        }

        void SetNormalized(float value, int axis, bool notify = true)
        {
            if (content == null) return;
            var (contentMin, contentSize, viewMin, viewSize) = Extents(axis);
            var offset = viewMin - value * (contentSize - viewSize) - contentMin;
            var position = content.anchoredPosition;
            position[axis] += offset;
            content.anchoredPosition = position;
            if (notify) Notify();
        }

        public float horizontalNormalizedPosition { get => GetNormalized(0); set => SetNormalized(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalized(1); set => SetNormalized(value, 1); }
        public Vector2 normalizedPosition
        {
            get => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);
            set { SetNormalized(value.x, 0, false); SetNormalized(value.y, 1); }
        }

        void SetContentPosition(Vector2 position)
        {
            content.anchoredPosition = position;
            Notify();
        }

        void Notify()
        {
            if (content == null || _previous == content.anchoredPosition) return;
            _previous = content.anchoredPosition;
            onValueChanged.Invoke(normalizedPosition);
        }

        void OnEnable() { if (content != null) _previous = content.anchoredPosition; }
        void LateUpdate() { if (content != null && _previous == null) _previous = content.anchoredPosition; else Notify(); }

        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnEndDrag(PointerEventData eventData) { }
        /// <summary>Moves the content by the pointer's delta along the axes that scroll.</summary>
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (content == null || !IsActive() || eventData.button != PointerEventData.InputButton.Left) return;
            // The content moves by the raw pointer delta without clamping, elasticity or inertia;
            // Unity's ScrollRect keeps it in bounds by its movementType and keeps it gliding after
            // release when inertia is on.
            SetContentPosition(content.anchoredPosition + new Vector2(horizontal ? eventData.delta.x : 0f, vertical ? eventData.delta.y : 0f));
        }
    }
}
