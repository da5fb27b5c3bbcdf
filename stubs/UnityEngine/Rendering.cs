// Stand-in for UnityEngine's rendering components: plain holders that keep what the game sets on them and reads back.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        // The first enabled camera tagged "MainCamera", as Unity's.
        public static Camera main
        {
            get
            {
                foreach (Object o in ObjectRegistry.FindLive(typeof(Camera), includeInactive: false))
                    if (o is Camera { enabled: true } cam && cam.CompareTag("MainCamera")) return cam;
                return null;
            }
        }
    }

    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> s_Ids = new();

        public static int PropertyToID(string name)
        {
            lock (s_Ids)
            {
                if (!s_Ids.TryGetValue(name, out int id)) s_Ids[name] = id = s_Ids.Count + 1;
                return id;
            }
        }

        /// <summary>
        /// This always gives a new Shader carrying the name, unlike Unity, which returns null when
        /// no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<int, Vector4> m_Values = new();

        public Material(Shader shader) { name = shader?.name; }

        // A property exists once it has been given a value (there is no shader source to read).
        public bool HasProperty(int nameID) => m_Values.ContainsKey(nameID);
        public Color GetColor(int nameID) => m_Values.TryGetValue(nameID, out Vector4 v) ? (Color)v : default;
        public void SetColor(int nameID, Color value) => m_Values[nameID] = value;
        public void SetColor(string name, Color value) => SetColor(Shader.PropertyToID(name), value);
    }

    public sealed class MaterialPropertyBlock
    {
        internal readonly Dictionary<int, Vector4> m_Values = new();

        public void SetVector(int nameID, Vector4 value) => m_Values[nameID] = value;
        public Vector4 GetVector(int nameID) => m_Values.TryGetValue(nameID, out Vector4 v) ? v : default;
        public void Clear() => m_Values.Clear();
    }

    public class Renderer : Component
    {
        private readonly MaterialPropertyBlock m_Block = new();

        public Material sharedMaterial { get; set; }

        public void GetPropertyBlock(MaterialPropertyBlock properties)
        {
            properties.Clear();
            foreach (var kv in m_Block.m_Values) properties.m_Values[kv.Key] = kv.Value;
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties)
        {
            m_Block.Clear();
            foreach (var kv in properties.m_Values) m_Block.m_Values[kv.Key] = kv.Value;
        }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class Sprite : Object { }

    public sealed class Font : Object
    {
        public Font(string name) { this.name = name; }
    }

    public enum AnimatorCullingMode { CullCompletely = 2 }

    public sealed class Animator : Behaviour
    {
        private readonly Dictionary<int, float> m_Floats = new();

        // Set by the game, read by nothing here.
        public AnimatorCullingMode cullingMode { set { } }

        /// <summary>
        /// The hash is a small sequential number from the shared Shader ID table, so it never
        /// matches the values Unity's Animator.StringToHash gives.
        /// </summary>
        public static int StringToHash(string name) => Shader.PropertyToID("anim:" + name);

        public void SetFloat(int id, float value) => m_Floats[id] = value;
        public float GetFloat(int id) => m_Floats.TryGetValue(id, out float v) ? v : 0f;

        // Back to the default state: every parameter is cleared.
        public void Rebind() => m_Floats.Clear();
    }

    public enum ParticleSystemStopBehavior { StopEmitting = 1 }

    // No particles are simulated: a system is alive while it plays.
    public sealed class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play(bool withChildren = true) => ForEach(withChildren, ps => ps.isPlaying = true);

        /// <summary>
        /// stopBehavior is ignored: Stop ends IsAlive at once, whereas Unity's StopEmitting keeps
        /// the system alive until its existing particles die.
        /// </summary>
        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting) =>
            ForEach(withChildren, ps => ps.isPlaying = false);

        public bool IsAlive(bool withChildren = true)
        {
            bool alive = false;
            ForEach(withChildren, ps => alive |= ps.isPlaying);
            return alive;
        }

        private void ForEach(bool withChildren, System.Action<ParticleSystem> action)
        {
            if (!withChildren || gameObject == null) { action(this); return; }
            foreach (ParticleSystem ps in GetComponentsInChildren<ParticleSystem>(true)) action(ps);
        }
    }
}
