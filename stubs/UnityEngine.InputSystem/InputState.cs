// Stand-in for the Input System's device state: the current value of each control path, shared by every
// action bound to it and by Keyboard.current.
using System.Collections.Generic;

namespace UnityEngine.InputSystem
{
    internal static class InputState
    {
        private static readonly Dictionary<string, object> s_Values = new();
        private static readonly Dictionary<string, int> s_PressedFrame = new();
        private static readonly List<InputAction> s_Actions = new();

        internal static void Register(InputAction action) { lock (s_Actions) s_Actions.Add(action); }
        internal static void Unregister(InputAction action) { lock (s_Actions) s_Actions.Remove(action); }

        internal static object Read(string path) => s_Values.TryGetValue(path, out object v) ? v : null;

        internal static float Magnitude(object value) => value switch
        {
            float f => System.Math.Abs(f),
            Vector2 v => v.magnitude,
            _ => 0f
        };

        // A press/release made between frames belongs to the next frame.
        private static int CurrentFrame => Time.frameCount + (FrameRunner.InFrame ? 0 : 1);

        internal static void Set(string path, object value)
        {
            object old = Read(path);
            s_Values[path] = value;
            if (Magnitude(old) <= 0.5f && Magnitude(value) > 0.5f) s_PressedFrame[path] = CurrentFrame;
            InputAction[] actions;
            lock (s_Actions) actions = s_Actions.ToArray();
            foreach (InputAction a in actions)
                if (a.ControlPath == path) a.OnControlChanged(old, value);
        }

        internal static bool PressedThisFrame(string path) =>
            s_PressedFrame.TryGetValue(path, out int frame) && frame == Time.frameCount;

        internal static void Reset()
        {
            s_Values.Clear();
            s_PressedFrame.Clear();
            lock (s_Actions) s_Actions.Clear();
        }
    }
}
