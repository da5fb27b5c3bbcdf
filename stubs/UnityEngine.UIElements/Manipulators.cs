// Stand-in for UI Toolkit's manipulators and pointer capture (PointerManipulator, activation filters, PointerCaptureHelper).
using System.Collections.Generic;

namespace UnityEngine.UIElements
{
    public enum MouseButton { LeftMouse, RightMouse }

    /// <summary>
    /// Holds only the button. Unity's filter also has modifiers and clickCount, and the start check
    /// here never looks at them.
    /// </summary>
    public struct ManipulatorActivationFilter
    {
        public MouseButton button;
    }

    public abstract class Manipulator
    {
        private VisualElement _target;

        // Setting the target moves the manipulator's callbacks from the old target to the new one.
        public VisualElement target
        {
            get => _target;
            set
            {
                if (_target != null) UnregisterCallbacksFromTarget();
                _target = value;
                if (_target != null) RegisterCallbacksOnTarget();
            }
        }

        protected abstract void RegisterCallbacksOnTarget();
        protected abstract void UnregisterCallbacksFromTarget();
    }

    public abstract class PointerManipulator : Manipulator
    {
        private ManipulatorActivationFilter _started;

        public List<ManipulatorActivationFilter> activators { get; } = new();

        protected bool CanStartManipulation(IPointerEvent e)
        {
            foreach (ManipulatorActivationFilter filter in activators)
            {
                if ((int)filter.button != e.button) continue;
                _started = filter;
                return true;
            }
            return false;
        }

        // Only the button that started the manipulation stops it.
        protected bool CanStopManipulation(IPointerEvent e) => e != null && e.button == (int)_started.button;
    }

    public static class PointerCaptureHelper
    {
        private static readonly Dictionary<int, VisualElement> Captures = new();

        /// <summary>
        /// This only records the holder. Unlike Unity, no pointer capture or capture-out events are
        /// sent to the new or old holder.
        /// </summary>
        public static void CapturePointer(this VisualElement element, int pointerId) => Captures[pointerId] = element;

        public static bool HasPointerCapture(this VisualElement element, int pointerId) =>
            Captures.TryGetValue(pointerId, out VisualElement holder) && holder == element;

        public static void ReleasePointer(this VisualElement element, int pointerId)
        {
            if (HasPointerCapture(element, pointerId)) Captures.Remove(pointerId);
        }

        internal static VisualElement Capturing(int pointerId) => Captures.GetValueOrDefault(pointerId);
    }
}
