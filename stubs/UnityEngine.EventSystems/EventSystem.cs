// Stand-in for UnityEngine.EventSystems: the event system, UIBehaviour, pointer event data, the handler interfaces,
// EventTrigger, and ExecuteEvents, through which the host (tests) sends pointer events to an object.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() => isActiveAndEnabled;

        internal override Object CloneObject(Dictionary<object, object> map)
        {
            var copy = base.CloneObject(map);
            foreach (var f in AllFields(GetType()))
                if (f.GetValue(copy) is UnityEventBase e) f.SetValue(copy, e.CopyWithoutListeners());
            return copy;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> _systems = new List<EventSystem>();
        static EventSystem() { EngineHost.ResetHooks += () => _systems.Clear(); }

        /// <summary>The first enabled event system (null when the scene has none).</summary>
        public static EventSystem current => _systems.FirstOrDefault(s => s != null);
        public GameObject currentSelectedGameObject { get; private set; }
        /// <summary>Host side: the pointer ids (-1 the mouse, 0 and up the touches) that are over a UI object.</summary>
        public HashSet<int> pointersOverGameObject { get; } = new HashSet<int>();

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(-1);
        /// <summary>
        /// Read from the set the host fills; Unity answers from the input module's raycasts of the
        /// last pointer event.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => pointersOverGameObject.Contains(pointerId);
        /// <summary>
        /// Only stores the object; Unity also sends deselect and select events to the old and new
        /// objects.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() { if (!_systems.Contains(this)) _systems.Add(this); }
        void OnDisable() => _systems.Remove(this);
    }

    public class BaseEventData
    {
        /// <summary>
        /// The event system is dropped here; Unity's BaseEventData keeps it and exposes state such
        /// as the selected object through it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left, Right, Middle }
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public int pointerId { get; set; } = -1;
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
        public InputButton button { get; set; }
        public int clickCount { get; set; }
        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    /// <summary>
    /// Only two trigger types exist here, and EventTrigger answers only these; Unity's
    /// EventTriggerType and EventTrigger cover every pointer, drag, scroll, select and submit
    /// event.
    /// </summary>
    public enum EventTriggerType { PointerDown, Drag }

    /// <summary>Calls the callbacks listed for each pointer event it takes.</summary>
    public class EventTrigger : MonoBehaviour, IPointerDownHandler, IDragHandler
    {
        public class TriggerEvent : UnityEvent<BaseEventData> { }
        public class Entry
        {
            public EventTriggerType eventID;
            public TriggerEvent callback = new TriggerEvent();
        }
        public List<Entry> triggers = new List<Entry>();
        void Execute(EventTriggerType id, BaseEventData eventData) { foreach (var entry in triggers.Where(e => e.eventID == id)) entry.callback.Invoke(eventData); }
        public virtual void OnPointerDown(PointerEventData eventData) => Execute(EventTriggerType.PointerDown, eventData);
        public virtual void OnDrag(PointerEventData eventData) => Execute(EventTriggerType.Drag, eventData);
    }

    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static T ValidateEventData<T>(BaseEventData data) where T : class =>
            data as T ?? throw new ArgumentException($"Invalid type: {data?.GetType()} passed to event expecting {typeof(T)}");

        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IPointerExitHandler> pointerExitHandler { get; } = (h, d) => h.OnPointerExit(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
        public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));

        /// <summary>Calls the handler on every active and enabled component of the target that takes the event; an
        /// exception is logged, as the engine does. True when some component took it.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            if (target == null) return false;
            var handlers = target.GetComponents<T>().Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
            foreach (var h in handlers)
                try { functor(h, eventData); } catch (Exception e) { Debug.LogException(e); }
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to the nearest object, from the root up through its parents, that takes it.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
        {
            for (var t = root != null ? root.transform : null; t != null; t = t.parent)
                if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
            return null;
        }
    }
}
