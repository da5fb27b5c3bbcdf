/*
 * Asset holding the spatial-hash settings for enemy separation: the bucket size on the XZ plane
 * and the capacity of the hash map.
 */
using UnityEngine;

namespace TorneMex.Core.Enemies
{
    [CreateAssetMenu(menuName = "DMH/Enemies/Separation Grid")]
    public sealed class EnemySeparationGridConfigSO : ScriptableObject
    {
        /// <summary>
        /// The Min attributes keep inspector values at no less than 0.5 and 64.
        /// </summary>
        [field: SerializeField, Tooltip("Hash bucket size on the XZ plane. Must be >= max enemy SeparationRadius."), Min(0.5f)]
        public float CellSize { get; private set; } = 2f;

        [field: SerializeField, Tooltip("Hash map capacity. Should exceed peak simultaneous live enemies."), Min(64)]
        public int MaxWaveCapacity { get; private set; } = 1024;
    }
}
