/*
 * Holds the XP data as unmanaged structs: queued XP pickups, orb pickup settings, each orb's
 * value, and per-enemy reward entries.
 */
using Unity.Collections;
using Unity.Entities;

namespace TorneMex.ECS.Components.Xp
{
    /// <summary>
    /// Capacity 0, as for the death events: elements always live outside the chunk.
    /// </summary>
    [InternalBufferCapacity(0)]
    public struct PendingXpCollection : IBufferElementData
    {
        public int Amount;
    }

    public struct XpOrbConfig :IComponentData
    {
        public float MagnetRadius;
        public float CollectRadius;
        public float MagnetSpeed;
        /// <summary>
        /// Reward for an enemy whose id has no XpRewardEntry.
        /// </summary>
        public int DefaultXpReward;
        public Entity OrbPrefab;
    }

    public struct XpOrbValue :IComponentData
    {
        public int Value;
    }

    public struct XpRewardEntry : IBufferElementData
    {
        /// <summary>
        /// Same 64-byte fixed string type as EnemyDefinitionId, so the ids can be compared inside
        /// Burst jobs.
        /// </summary>
        public FixedString64Bytes EnemyId;
        public int XpValue;
    }
}
