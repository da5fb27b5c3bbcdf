// Stand-in for Unity's Instantiate: copies a GameObject hierarchy with its components and their serialized
// fields (public or [SerializeField]); references into the copied hierarchy are pointed at the copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        // Under a parent the copy keeps the original's local pose, as Instantiate(original, parent) does.
        internal static GameObject CloneGameObject(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject root = Mirror(original, map, pairs);
            root.name = original.name + "(Clone)";
            root.m_ActiveSelf = false; // no messages while the copy is being built

            foreach ((Component from, Component to) in pairs) CopySerializedFields(from, to, map);

            if (parent != null)
            {
                root.transform.m_Parent = parent;
                parent.m_Children.Add(root.transform);
            }

            var before = ObjectRegistry.CaptureActive(root);
            root.m_ActiveSelf = original.m_ActiveSelf;
            ObjectRegistry.ApplyActiveChanges(before);
            return root;
        }

        private static GameObject Mirror(GameObject src, Dictionary<Object, Object> map, List<(Component, Component)> pairs)
        {
            var dst = new GameObject(src.name) { tag = src.tag, m_ActiveSelf = src.m_ActiveSelf };
            map[src] = dst;
            Transform st = src.transform, dt = dst.transform;
            map[st] = dt;
            dt.localPosition = st.localPosition;
            dt.localRotation = st.localRotation;
            dt.localScale = st.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), nonPublic: true);
                dst.AttachComponent(copy);
                ObjectRegistry.Register(copy);
                if (c is Behaviour b) ((Behaviour)copy).enabled = b.enabled;
                map[c] = copy;
                pairs.Add((c, copy));
            }
            foreach (Transform child in st.m_Children)
            {
                GameObject childCopy = Mirror(child.gameObject, map, pairs);
                childCopy.transform.m_Parent = dt;
                dt.m_Children.Add(childCopy.transform);
            }
            return dst;
        }

        internal static ScriptableObject CloneScriptableObject(ScriptableObject original)
        {
            var copy = (ScriptableObject)Activator.CreateInstance(original.GetType(), nonPublic: true);
            CopySerializedFields(original, copy, new Dictionary<Object, Object>());
            copy.name = original.name + "(Clone)";
            ObjectRegistry.Awaken(copy);
            return copy;
        }

        private static readonly HashSet<Type> s_BaseTypes = new()
            { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };

        // Project scripts: Unity's rule. Stand-in components (Renderer, Animator, TextMeshPro...): every setting of a
        // serializable type (runtime caches such as a UI root element are left out).
        private static void CopySerializedFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && !s_BaseTypes.Contains(t); t = t.BaseType)
            {
                bool standIn = t.Namespace != null && (t.Namespace.StartsWith("UnityEngine") || t.Namespace == "TMPro");
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute))) continue;
                    bool serialized = (standIn || f.IsPublic || f.IsDefined(typeof(SerializeField))) && IsSerializable(f.FieldType);
                    if (serialized) f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
            }
        }

        private static bool IsSerializable(Type type)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            // Unity does not serialize an array or List whose elements are themselves arrays or
            // Lists; this stub recurses and treats such nested collections as serializable.
            if (type.IsArray) return IsSerializable(type.GetElementType());
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializable(type.GetGenericArguments()[0]);
            return IsSerializableType(type) && !typeof(Delegate).IsAssignableFrom(type);
        }

        private static bool IsSerializableType(Type type) => type.IsDefined(typeof(SerializableAttribute), false);

        private static object CloneValue(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string: return value;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++) arrayCopy.SetValue(CloneValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType && value.GetType().GetGenericTypeDefinition() == typeof(List<>):
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) listCopy.Add(CloneValue(item, map));
                    return listCopy;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || !IsSerializableType(type)) return value;
            // [Serializable] class or struct: a deep copy of every field.
            object copy = type.IsValueType ? value : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            // Unity copies only the serialized fields of a [Serializable] class or struct (public
            // or [SerializeField], not readonly or [NonSerialized]); this stub copies every
            // instance field, private ones too.
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                f.SetValue(copy, CloneValue(f.GetValue(value), map));
            return copy;
        }
    }
}
