using System;

namespace TorneMex.Game.Spawning.Data
{
    /// <summary>
    /// Multipliers applied to a spawned enemy's health, speed and damage; 1 leaves a stat as baked.
    /// </summary>
    [Serializable]
    public struct ScalingParams
    {
        public float Health;
        public float Speed;
        public float Damage;

        public ScalingParams(float health, float speed, float damage)
        {
            Health = health;
            Speed = speed;
            Damage = damage;
        }
    }
}
