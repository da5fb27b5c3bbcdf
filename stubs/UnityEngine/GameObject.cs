// Stand-in for UnityEngine.GameObject: components, activation (driving Awake/OnEnable/OnDisable), hierarchy search.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new();
        internal bool m_ActiveSelf = true;
        internal bool m_IsPrefabAsset;
        internal bool m_DontDestroyOnLoad;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            AttachComponent(new Transform());
            ObjectRegistry.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        // Stand-in API: a prefab asset, as the editor would hold one. It is in no scene, so its components
        // get no messages; Instantiate makes live copies of it. Children parented under it are part of it.
        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name) { m_IsPrefabAsset = true };
            ObjectRegistry.Unregister(go);
            return go;
        }

        public Transform transform => (Transform)m_Components[0];
        /// <summary>
        /// Any string is accepted here, while Unity's setter throws when the tag is not defined in
        /// the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => !IsPrefabAsset && ActiveInTree;
        public bool CompareTag(string t) => tag == t;

        internal bool IsPrefabAsset => transform.root.gameObject.m_IsPrefabAsset;
        internal bool ActiveInTree => m_ActiveSelf && (transform.parent == null || transform.parent.gameObject.ActiveInTree);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var before = ObjectRegistry.CaptureActive(this);
            m_ActiveSelf = value;
            ObjectRegistry.ApplyActiveChanges(before);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            // Unity throws MissingReferenceException when a destroyed GameObject is used; this
            // stub throws InvalidOperationException.
            if (m_Destroyed) throw new InvalidOperationException("AddComponent on a destroyed GameObject");
            if (type == typeof(Transform)) throw new ArgumentException("A GameObject already has a Transform");
            if (Attribute.IsDefined(type, typeof(DisallowMultipleComponent), true) && GetComponent(type) != null)
                return null;
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(type, nonPublic: true);
            AttachComponent(c);
            if (!IsPrefabAsset) ObjectRegistry.Register(c);
            if (activeInHierarchy && c is MonoBehaviour mb) ObjectRegistry.Activate(mb);
            return c;
        }

        internal void AttachComponent(Component c)
        {
            c.m_GameObject = this;
            m_Components.Add(c);
        }

        internal int IndexOfComponent(Component c) => m_Components.IndexOf(c);
        internal Component GetComponentAtIndex(int i) => m_Components[i];

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (!c.m_Destroyed && type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(typeof(T), includeInactive, list, firstOnly: true);
            return list.Count > 0 ? list[0] : default;
        }

        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
        {
            result.Clear();
            Collect(typeof(T), includeInactive, result, firstOnly: false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(typeof(T), includeInactive, list, firstOnly: false);
            return list.ToArray();
        }

        private bool Collect<T>(Type type, bool includeInactive, List<T> into, bool firstOnly)
        {
            if (!includeInactive && !ActiveInTree) return false;
            foreach (Component c in m_Components)
            {
                if (c.m_Destroyed || !type.IsInstanceOfType(c)) continue;
                into.Add((T)(object)c);
                if (firstOnly) return true;
            }
            foreach (Transform child in transform.m_Children)
                if (child.gameObject.Collect(type, includeInactive, into, firstOnly) && firstOnly) return true;
            return false;
        }
    }
}
