/*
 * Lets the user drag an element with the left mouse button by rewriting its style translate, then
 * reports either the release point or a cancellation. A press records the pointer position and the
 * element's resolved translate, and captures the pointer. Each move sets translate to the start
 * value plus the pointer delta. A release, a pointer cancel event or a call to Cancel ends the
 * drag. Subclasses hook in through the three protected virtuals, which run just before the
 * matching public events.
 */
using System;
using UnityEngine;
using UnityEngine.UIElements;

namespace TorneMex.UI.Controls
{
    public class DragManipulator : PointerManipulator
    {
        /// <summary>
        /// True from an accepted press until release, cancel or Cancel; every handler checks it, so
        /// moves and releases with no drag in progress are ignored.
        /// </summary>
        private bool _active;
        /// <summary>
        /// Kept so that Cancel, which has no event in hand, can release the capture taken on press.
        /// </summary>
        private int _currentPointerId;
        /// <summary>
        /// Added to every move's translate; this class never writes it, so it stays zero unless a
        /// subclass sets it.
        /// </summary>
        protected Vector2 _dragOffset;
        protected Vector2 _elementStartTranslate;
        protected Vector2 _pointerStartPosition;

        public DragManipulator()
        {
            activators.Add(new ManipulatorActivationFilter { button = MouseButton.LeftMouse });
        }

        public event Action DragStarted;
        public event Action<Vector2> Dropped;
        public event Action Cancelled;

        protected override void RegisterCallbacksOnTarget()
        {
            target.RegisterCallback<PointerDownEvent>(OnPointerDown);
            target.RegisterCallback<PointerMoveEvent>(OnPointerMove);
            target.RegisterCallback<PointerUpEvent>(OnPointerUp);
            target.RegisterCallback<PointerCancelEvent>(OnPointerCancel);
        }

        protected override void UnregisterCallbacksFromTarget()
        {
            target.UnregisterCallback<PointerDownEvent>(OnPointerDown);
            target.UnregisterCallback<PointerMoveEvent>(OnPointerMove);
            target.UnregisterCallback<PointerUpEvent>(OnPointerUp);
            target.UnregisterCallback<PointerCancelEvent>(OnPointerCancel);
        }

        protected virtual void OnDragStarted()
        {
        }

        protected virtual void OnDropped(Vector2 screenPos)
        {
        }

        protected virtual void OnCancelled()
        {
        }

        private void OnPointerDown(PointerDownEvent evt)
        {
            // While a drag runs, a second press never starts another one: a right-click aborts the
            // drag, and any press is stopped from reaching other handlers.
            if (_active)
            {
                if (evt.button == (int)MouseButton.RightMouse)
                {
                    Cancel();
                }

                evt.StopImmediatePropagation();
                return;
            }

            if (!CanStartManipulation(evt))
            {
                return;
            }

            _active = true;
            _currentPointerId = evt.pointerId;
            _pointerStartPosition = evt.position;

            // The resolved translate is read rather than the inline style, so a translate coming
            // from USS becomes the starting point.
            var translate = target.resolvedStyle.translate;
            _elementStartTranslate = new Vector2(translate.x.value, translate.y.value);

            PointerCaptureHelper.CapturePointer(target, evt.pointerId);
            evt.StopPropagation();

            OnDragStarted();
            DragStarted?.Invoke();
        }

        private void OnPointerMove(PointerMoveEvent evt)
        {
            if (!_active || !PointerCaptureHelper.HasPointerCapture(target, evt.pointerId))
            {
                return;
            }

            // Example: start translate (10, 0), press at (100, 50) and the pointer now at (130,
            // 40) give a delta of (30, -10) and a translate of (40, -10), plus _dragOffset.
            Vector2 delta = (Vector2)evt.position - _pointerStartPosition;
            target.style.translate = new Translate(
                _elementStartTranslate.x + delta.x + _dragOffset.x,
                _elementStartTranslate.y + delta.y + _dragOffset.y);
            evt.StopPropagation();
        }

        private void OnPointerUp(PointerUpEvent evt)
        {
            if (!_active || !PointerCaptureHelper.HasPointerCapture(target, evt.pointerId))
            {
                return;
            }

            // A release that fails the activation filter, such as one from another button, leaves
            // the drag running.
            if (!CanStopManipulation(evt))
            {
                return;
            }

            Vector2 dropPosition = evt.position;
            _active = false;
            PointerCaptureHelper.ReleasePointer(target, evt.pointerId);
            evt.StopPropagation();

            OnDropped(dropPosition);
            Dropped?.Invoke(dropPosition);
        }

        private void OnPointerCancel(PointerCancelEvent evt)
        {
            if (!_active || !PointerCaptureHelper.HasPointerCapture(target, evt.pointerId))
            {
                return;
            }

            // Unlike Cancel, a pointer cancel event leaves the element at its last dragged
            // translate.
            _active = false;
            PointerCaptureHelper.ReleasePointer(target, evt.pointerId);
            OnCancelled();
            Cancelled?.Invoke();
        }

        public void Cancel()
        {
            if (!_active)
            {
                return;
            }

            // The element goes back to the translate read on press, and the capture is released
            // for the pointer id stored then.
            _active = false;
            ResetTransform();
            PointerCaptureHelper.ReleasePointer(target, _currentPointerId);
            OnCancelled();
            Cancelled?.Invoke();
        }

        /// <summary>
        /// Restores the translate captured at the last press; before any press, that value is zero.
        /// </summary>
        public void ResetTransform()
        {
            target.style.translate = new Translate(
                _elementStartTranslate.x,
                _elementStartTranslate.y);
        }
    }
}
