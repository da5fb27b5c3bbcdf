// Stand-in for UI Toolkit's events: the base with propagation control, pointer, change, click and panel events.
// Events are plain objects here (no pooling); a test builds one with an initializer and calls SendEvent.
namespace UnityEngine.UIElements
{
    public delegate void EventCallback<in TEventType>(TEventType evt);

    public abstract class EventBase
    {
        public bool isPropagationStopped { get; private set; }
        public bool isImmediatePropagationStopped { get; private set; }

        public void StopPropagation() => isPropagationStopped = true;

        public void StopImmediatePropagation()
        {
            isPropagationStopped = true;
            isImmediatePropagationStopped = true;
        }
    }

    public abstract class EventBase<T> : EventBase where T : EventBase<T>, new()
    {
    }

    public interface IPointerEvent
    {
        int pointerId { get; }
        int button { get; }
    }

    public abstract class PointerEventBase<T> : EventBase<T>, IPointerEvent where T : PointerEventBase<T>, new()
    {
        public int pointerId { get; set; }
        public int button { get; set; }
        public Vector3 position { get; set; }
    }

    public sealed class PointerDownEvent : PointerEventBase<PointerDownEvent> { }
    public sealed class PointerMoveEvent : PointerEventBase<PointerMoveEvent> { }
    public sealed class PointerUpEvent : PointerEventBase<PointerUpEvent> { }
    public sealed class PointerCancelEvent : PointerEventBase<PointerCancelEvent> { }
    /// <summary>
    /// In Unity, ClickEvent is a pointer event carrying position, button and pointer id; this one
    /// carries no data.
    /// </summary>
    public sealed class ClickEvent : EventBase<ClickEvent> { }
    public sealed class AttachToPanelEvent : EventBase<AttachToPanelEvent> { }
    public sealed class DetachFromPanelEvent : EventBase<DetachFromPanelEvent> { }

    public sealed class ChangeEvent<T> : EventBase<ChangeEvent<T>>
    {
        /// <summary>
        /// Unity's ChangeEvent also carries previousValue; here only the new value exists.
        /// </summary>
        public T newValue { get; set; }
    }
}
