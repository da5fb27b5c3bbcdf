// Stand-in for UnityEngine.Object: identity, Unity's "destroyed equals null" semantics, Instantiate/Destroy.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        private static int s_NextId;
        private readonly int m_InstanceID = --s_NextId;
        internal bool m_Destroyed;

        private string m_Name;

        // A component shares its GameObject's name.
        public string name
        {
            get => this is Component c && c.m_GameObject != null ? c.m_GameObject.name : m_Name;
            set { if (this is Component c && c.m_GameObject != null) c.m_GameObject.name = value; else m_Name = value; }
        }

        public int GetInstanceID() => m_InstanceID;

        private static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        public static implicit operator bool(Object o) => IsAlive(o);

        public static bool operator ==(Object a, Object b)
        {
            bool aNull = !IsAlive(a), bNull = !IsAlive(b);
            if (aNull || bNull) return aNull && bNull;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);
        public override int GetHashCode() => m_InstanceID;
        public override string ToString() => $"{name} ({GetType().Name})";

        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent);

        private static Object Clone(Object original, Transform parent)
        {
            if (!IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            switch (original)
            {
                case GameObject go:
                    return ObjectCloner.CloneGameObject(go, parent);
                case Component c:
                    GameObject clone = ObjectCloner.CloneGameObject(c.gameObject, parent);
                    return clone.GetComponentAtIndex(c.gameObject.IndexOfComponent(c));
                case ScriptableObject so:
                    return ObjectCloner.CloneScriptableObject(so);
                default:
                    throw new NotSupportedException($"Instantiate of {original.GetType().Name}");
            }
        }

        // Deferred to the end of the current frame (FrameRunner.Step), as Unity does.
        public static void Destroy(Object obj)
        {
            if (IsAlive(obj)) ObjectRegistry.ScheduleDestroy(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (!IsAlive(obj)) return;
            ObjectRegistry.DestroyNow(obj);
        }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            // Unity applies this only to a root GameObject and logs a warning otherwise; this stub
            // flags the root of the given object's hierarchy instead.
            if (go != null) go.transform.root.gameObject.m_DontDestroyOnLoad = true;
        }

        public static T[] FindObjectsByType<T>(FindObjectsInactive findObjectsInactive, FindObjectsSortMode sortMode) where T : Object
        {
            var list = new List<T>();
            foreach (Object o in ObjectRegistry.FindLive(typeof(T), findObjectsInactive == FindObjectsInactive.Include)) list.Add((T)o);
            return list.ToArray();
        }
    }

    public enum FindObjectsInactive { Exclude, Include }
    public enum FindObjectsSortMode { None }
}
