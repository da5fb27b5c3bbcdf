/*
 * Declares the enemy ECS data as plain structs with no logic: AI state, attack cooldown and stats,
 * tint colour, string ids, id-to-prefab buffer entries, spawn requests, companion attach and death
 * event records, separation force and grid settings, and a warmup frame count.
 */
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Enemy
{
    /// <summary>
    /// Backed by a byte so each entity's state takes one byte; Chase is 0, so a default-initialized
    /// EnemyAIStateData starts in Chase.
    /// </summary>
    public enum EnemyAIState : byte
    {
        Chase,
        Attack
    }

    public struct EnemyAIStateData :IComponentData
    {
        public EnemyAIState Value;
    }

    public struct EnemyAttackCooldown :IComponentData
    {
        public float Remaining;
    }

    public struct EnemyBaseTintColor :IComponentData
    {
        public float4 Value;
    }

    /// <summary>
    /// FixedString64Bytes holds at most 61 bytes of UTF-8 text, so longer ids don't fit.
    /// </summary>
    public struct EnemyDefinitionId :IComponentData
    {
        public FixedString64Bytes Value;
    }

    public struct EnemyPrefabEntry : IBufferElementData
    {
        public FixedString64Bytes EnemyId;
        public Entity Prefab;
    }

    /// <summary>
    /// Up to eight requests are stored inline in the chunk; a ninth moves the buffer to heap
    /// memory.
    /// </summary>
    [InternalBufferCapacity(8)]
    public struct EnemySpawnRequest : IBufferElementData
    {
        public FixedString64Bytes EnemyId;
        public float3 Position;
        public float DamageScale;
        public float SpeedScale;
        public float HealthScale;
        public byte IsHighVariant;
    }

    public struct EnemyStatsData :IComponentData
    {
        public float ContactDamage;
        public float AttackRange;
        public float AttackCooldown;
    }

    /// <summary>
    /// As an enableable component it can be switched off per entity without a structural change, so
    /// the entity stays in its chunk.
    /// </summary>
    public struct PendingCompanionAttach :IComponentData, IEnableableComponent
    {
        public FixedString64Bytes EnemyId;
        public float3 Position;
        public byte IsHighVariant;
    }

    /// <summary>
    /// A capacity of 0 stores no elements inline, so every event lives outside the chunk and an
    /// empty buffer takes little chunk space.
    /// </summary>
    [InternalBufferCapacity(0)]
    public struct PendingEnemyDeathEvent : IBufferElementData
    {
        public float3 Position;
        public FixedString64Bytes EnemyId;
    }

    public struct SeparationForce :IComponentData
    {
        public float3 Value;
    }

    public struct SeparationGridSingleton :IComponentData
    {
        public float InvCellSize;
        public int Capacity;
    }

    public struct SeparationHashEntry
    {
        public float3 Position;
    }

    public struct WarmupCountdown :IComponentData
    {
        public int FramesRemaining;
    }
}
