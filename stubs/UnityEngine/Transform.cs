// Stand-in for UnityEngine.Transform: local position/rotation/scale in a parent hierarchy, world values derived.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform m_Parent;
        internal readonly List<Transform> m_Children = new();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent => m_Parent;

        public Transform root => m_Parent == null ? this : m_Parent.root;
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        /// <summary>
        /// Scales multiply per axis without regard to rotation, so under a rotated, non-uniformly
        /// scaled parent this and the points derived from it differ from Unity's matrix-based
        /// values.
        /// </summary>
        public Vector3 lossyScale => m_Parent == null ? localScale : Vector3.Scale(m_Parent.lossyScale, localScale);

        public Vector3 position
        {
            get => m_Parent == null ? localPosition : m_Parent.TransformPoint(localPosition);
            set => localPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : m_Parent.rotation.inverse * value;
        }

        public Vector3 TransformPoint(Vector3 p) => position + rotation * Vector3.Scale(lossyScale, p);

        public Vector3 InverseTransformPoint(Vector3 p) => DivideByScale(rotation.inverse * (p - position), lossyScale);

        // Per axis; a zero scale gives 0 on that axis.
        private static Vector3 DivideByScale(Vector3 v, Vector3 s) =>
            new Vector3(s.x != 0f ? v.x / s.x : 0f, s.y != 0f ? v.y / s.y : 0f, s.z != 0f ? v.z / s.z : 0f);

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            if (parent == m_Parent) return;
            for (Transform p = parent; p != null; p = p.m_Parent)
                if (p == this) throw new System.InvalidOperationException("SetParent would create a cycle");
            Vector3 worldPos = position;
            Quaternion worldRot = rotation;
            Vector3 worldScale = lossyScale;
            var before = ObjectRegistry.CaptureActive(gameObject);
            bool wasAsset = gameObject.IsPrefabAsset;
            m_Parent?.m_Children.Remove(this);
            m_Parent = parent;
            parent?.m_Children.Add(this);
            if (worldPositionStays)
            {
                position = worldPos;
                rotation = worldRot;
                localScale = DivideByScale(worldScale, parent == null ? Vector3.one : parent.lossyScale);
            }
            if (wasAsset != gameObject.IsPrefabAsset) ObjectRegistry.SetAssetState(gameObject, gameObject.IsPrefabAsset);
            ObjectRegistry.ApplyActiveChanges(before);
        }
    }
}
