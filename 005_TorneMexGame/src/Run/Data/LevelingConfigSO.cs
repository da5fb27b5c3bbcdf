using UnityEngine;

namespace TorneMex.Game.Run.Data
{
    /// <summary>
    /// XP orb pickup radii and speed, and the XP of an enemy that has no reward of its own.
    /// </summary>
    public sealed class LevelingConfigSO : ScriptableObject
    {
        [SerializeField] private float _magnetRadius;
        [SerializeField] private float _collectRadius;
        [SerializeField] private float _magnetSpeed;
        [SerializeField] private int _defaultXpReward;

        public float MagnetRadius => _magnetRadius;
        public float CollectRadius => _collectRadius;
        public float MagnetSpeed => _magnetSpeed;
        public int DefaultXpReward => _defaultXpReward;
    }
}
