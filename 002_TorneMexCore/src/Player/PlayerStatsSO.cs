/*
 * Authored player settings asset, created from the asset menu, holding a companion prefab, a
 * movement speed and a maximum health with inspector minimums.
 */
using UnityEngine;

namespace TorneMex.Core.Player
{
    [CreateAssetMenu(menuName = "TorneMex/Player/PlayerStats")]
    public sealed class PlayerStatsSO : ScriptableObject
    {
        [field: Header("Visual")]
        [field: SerializeField] public GameObject CompanionPrefab { get; private set; }

        [field: Header("Movement")]
        [field: SerializeField, Min(0.1f)] public float Speed { get; private set; } = 5f;

        [field: Header("Health")]
        [field: SerializeField, Min(1f)] public float MaxHealth { get; private set; } = 100f;
    }
}
