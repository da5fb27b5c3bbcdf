using System;
using UnityEngine;

namespace TorneMex.Core.Pooling
{
    /// <summary>
    /// Authored list of prefabs to pre-warm and to cap. Entries are applied
    /// when the pool first initializes.
    /// </summary>
    [CreateAssetMenu(menuName = "TorneMex/Pool Config", fileName = "PoolConfig")]
    public sealed class PoolConfigSO : ScriptableObject
    {
        [Serializable]
        public struct Entry
        {
            [Tooltip("Prefab whose pool will be pre-warmed at startup.")]
            public GameObject Prefab;

            [Tooltip("Instances to pre-instantiate at startup.")]
            [Min(0)]
            public int PrewarmCount;

            /// <summary>
            /// MaxSize caps how many idle instances are kept; active instances are not limited by
            /// it.
            /// </summary>
            [Tooltip("Maximum pool size before extra Releases destroy the instance instead of pooling it.")]
            [Min(1)]
            public int MaxSize;
        }

        [SerializeField] private Entry[] _entries = Array.Empty<Entry>();

        /// <summary>
        /// This is a span over the live array, so callers can read it without a copy but must not
        /// hold it across changes.
        /// </summary>
        public ReadOnlySpan<Entry> Entries => _entries;
    }
}
