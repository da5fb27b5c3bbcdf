// Stand-in for UnityEngine.InputSystem actions: an action reads one control (its binding path, by default
// "<map>/<action>", so every copy of a generated actions class hears the same control, as devices are shared).
// Drivable (stand-in API): Press/Release/SetValue raise started/performed/canceled on every enabled action bound there.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value, Button, PassThrough }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public sealed class InputAction
    {
        private readonly string m_Binding;

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            this.name = name;
            this.type = type;
            m_Binding = binding;
            InputState.Register(this);
        }

        public string name { get; }
        public InputActionType type { get; }
        public InputActionMap actionMap { get; internal set; }
        public bool enabled { get; private set; }
        public InputActionPhase phase { get; private set; } = InputActionPhase.Disabled;

        internal string ControlPath => m_Binding ?? $"{actionMap?.name}/{name}";

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        public void Enable()
        {
            if (enabled) return;
            enabled = true;
            phase = InputActionPhase.Waiting;
        }

        public void Disable()
        {
            if (!enabled) return;
            if (phase is InputActionPhase.Started or InputActionPhase.Performed)
                Raise(canceled, InputActionPhase.Canceled, Default());
            enabled = false;
            phase = InputActionPhase.Disabled;
        }

        /// <summary>
        /// If the control holds a value of another type, this stub returns default; Unity throws
        /// when the control's value type does not match T.
        /// </summary>
        public T ReadValue<T>() where T : struct =>
            enabled && InputState.Read(ControlPath) is T v ? v : default;


        // Stand-in API: drive the control this action is bound to.
        public void Press() => InputState.Set(ControlPath, 1f);
        public void Release() => InputState.Set(ControlPath, 0f);
        public void SetValue(Vector2 value) => InputState.Set(ControlPath, value);

        internal void OnControlChanged(object oldValue, object newValue)
        {
            if (!enabled) return;
            float before = InputState.Magnitude(oldValue), now = InputState.Magnitude(newValue);
            if (type == InputActionType.PassThrough)
            {
                Raise(performed, InputActionPhase.Performed, newValue);
                return;
            }
            bool threshold = type == InputActionType.Button;
            bool wasActive = threshold ? before > 0.5f : before > 0f;
            bool isActive = threshold ? now > 0.5f : now > 0f;
            if (!wasActive && isActive)
            {
                Raise(started, InputActionPhase.Started, newValue);
                Raise(performed, InputActionPhase.Performed, newValue);
            }
            else if (wasActive && isActive && type == InputActionType.Value && !Equals(oldValue, newValue))
            {
                Raise(performed, InputActionPhase.Performed, newValue);
            }
            else if (wasActive && !isActive)
            {
                Raise(canceled, InputActionPhase.Canceled, Default());
                phase = InputActionPhase.Waiting;
            }
        }

        private object Default() => InputState.Read(ControlPath) is Vector2 ? Vector2.zero : 0f;

        private void Raise(Action<CallbackContext> handlers, InputActionPhase p, object value)
        {
            phase = p;
            handlers?.Invoke(new CallbackContext(p, value));
        }

        public readonly struct CallbackContext
        {
            private readonly object m_Value;

            internal CallbackContext(InputActionPhase phase, object value)
            {
                this.phase = phase;
                m_Value = value;
            }

            public InputActionPhase phase { get; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;

            /// <summary>
            /// A value of another type gives default here, while Unity's CallbackContext.ReadValue
            /// throws on a type mismatch.
            /// </summary>
            public T ReadValue<T>() where T : struct => m_Value is T v ? v : default;
        }
    }

    public sealed class InputActionMap : IDisposable
    {
        private readonly List<InputAction> m_Actions = new();

        public InputActionMap(string name = null) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }

        // Stand-in API (the generated class builds its maps with it).
        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding) { actionMap = this };
            m_Actions.Add(action);
            // This stub enables an action added to an already enabled map; Unity refuses to add
            // actions while their map is enabled.
            if (enabled) action.Enable();
            return action;
        }

        public void Enable()
        {
            enabled = true;
            foreach (InputAction a in m_Actions) a.Enable();
        }

        public void Disable()
        {
            enabled = false;
            foreach (InputAction a in m_Actions) a.Disable();
        }

        public void Dispose()
        {
            Disable();
            foreach (InputAction a in m_Actions) InputState.Unregister(a);
        }
    }
}
