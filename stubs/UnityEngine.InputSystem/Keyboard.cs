// Stand-in for UnityEngine.InputSystem.Keyboard: key controls read from the shared input state;
// drivable with Keyboard.current.Press(Key)/Release(Key) (stand-in API).
namespace UnityEngine.InputSystem
{
    public enum Key { F3 = 96 }

    public sealed class KeyControl
    {
        private readonly string m_Path;
        internal KeyControl(Key key) { m_Path = "<Keyboard>/" + key; }

        public bool wasPressedThisFrame => InputState.PressedThisFrame(m_Path);

        internal void Set(bool down) => InputState.Set(m_Path, down ? 1f : 0f);
    }

    public sealed class Keyboard
    {
        public static Keyboard current { get; } = new();

        public KeyControl this[Key key] => new(key);

        public void Press(Key key) => this[key].Set(true);
        public void Release(Key key) => this[key].Set(false);
    }
}
