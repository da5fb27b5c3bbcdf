using System;
using Unity.Entities;
using Unity.Jobs.LowLevel.Unsafe;
using Unity.Collections;
using Unity.Burst;
using Unity.Mathematics;
using Unity.Transforms;
using Unity.Physics;
using Unity.Physics.Systems;
#pragma warning disable 1591
namespace TorneMex.ECS.Components.Animation
{
    public struct AnimationStateData :IComponentData
    {
        /// <summary>
        /// Normalised speed, expected to lie in the range 0 to 1.
        /// </summary>
        public float Speed01;
    }
}
namespace TorneMex.ECS.Components.Delivery
{
    public struct AoeDeliveryRequest :IComponentData
    {
        public float3 Origin;
        /// <summary>
        /// The same EffectBlob carries the settings for every delivery type; this request reads the
        /// fields that apply to area delivery.
        /// </summary>
        public BlobAssetReference<global::TorneMex.ECS.Components.Status.EffectBlob> Config;
        public float DamageMultiplier;
    }
}
namespace TorneMex.ECS.Components.Delivery
{
    public struct ChainBounceEvent
    {
        public float3 WorldPos;
        public global::FMOD.GUID SfxGuid;
    }
}
namespace TorneMex.ECS.Components.Delivery
{
    public struct ChainDeliveryRequest :IComponentData
    {
        public float3 Origin;
        public BlobAssetReference<global::TorneMex.ECS.Components.Status.EffectBlob> Config;
        public float DamageMultiplier;
        public global::FMOD.GUID SfxGuid;
    }
}
namespace TorneMex.ECS.Components.Delivery
{
    public struct LineDeliveryRequest :IComponentData
    {
        public float3 Origin;
        public float3 Direction;
        public BlobAssetReference<global::TorneMex.ECS.Components.Status.EffectBlob> Config;
        public float DamageMultiplier;
    }
}
namespace TorneMex.ECS.Components.Delivery
{
    public struct PendingPersistentAoeEnded : IBufferElementData
    {
        public Entity Zone;
    }
}
namespace TorneMex.ECS.Components.Delivery
{
    public struct PersistentAoeDelivery :IComponentData
    {
        public float3 Origin;
        /// <summary>
        /// Seconds left before the zone ends.
        /// </summary>
        public float RemainingLifetime;
        public float TickInterval;
        /// <summary>
        /// Increases each frame; a tick fires when it reaches TickInterval.
        /// </summary>
        public float TimeSinceLastTick;
        public BlobAssetReference<global::TorneMex.ECS.Components.Status.EffectBlob> Config;
        public float DamageMultiplier;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public enum EnemyAIState : byte
    {
        Chase,
        Attack
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct EnemyAIStateData :IComponentData
    {
        public EnemyAIState Value;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct EnemyAttackCooldown :IComponentData
    {
        public float Remaining;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct EnemyBaseTintColor :IComponentData
    {
        public float4 Value;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct EnemyDefinitionId :IComponentData
    {
        /// <summary>
        /// Fixed 64-byte string, so it stays unmanaged and can be used in Burst jobs; ids longer
        /// than the capacity do not fit.
        /// </summary>
        public FixedString64Bytes Value;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct EnemyPrefabEntry : IBufferElementData
    {
        public FixedString64Bytes EnemyId;
        public Entity Prefab;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    /// <summary>
    /// Up to eight requests are stored inside the chunk before the buffer moves to heap memory.
    /// </summary>
    [InternalBufferCapacity(8)]
    public struct EnemySpawnRequest : IBufferElementData
    {
        public FixedString64Bytes EnemyId;
        public float3 Position;
        public float DamageScale;
        public float SpeedScale;
        public float HealthScale;
        /// <summary>
        /// Byte rather than bool, used as a 0 or 1 flag.
        /// </summary>
        public byte IsHighVariant;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct EnemyStatsData :IComponentData
    {
        public float ContactDamage;
        public float AttackRange;
        public float AttackCooldown;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    /// <summary>
    /// Enableable, so it can be switched on or off without a structural change that would move the
    /// entity between chunks.
    /// </summary>
    public struct PendingCompanionAttach :IComponentData, IEnableableComponent
    {
        public FixedString64Bytes EnemyId;
        public float3 Position;
        /// <summary>
        /// Byte rather than bool, used as a 0 or 1 flag, matching EnemySpawnRequest.
        /// </summary>
        public byte IsHighVariant;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    /// <summary>
    /// Capacity 0 keeps the elements out of the entity chunk; they are always stored in separate
    /// heap memory.
    /// </summary>
    [InternalBufferCapacity(0)]
    public struct PendingEnemyDeathEvent : IBufferElementData
    {
        public float3 Position;
        public FixedString64Bytes EnemyId;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct SeparationForce :IComponentData
    {
        public float3 Value;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct SeparationGridSingleton :IComponentData
    {
        /// <summary>
        /// Reciprocal of the grid cell size, so a position maps to a cell by multiplying instead of
        /// dividing; a cell size of 2 gives 0.5.
        /// </summary>
        public float InvCellSize;
        public int Capacity;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct SeparationHashEntry
    {
        public float3 Position;
    }
}
namespace TorneMex.ECS.Components.Enemy
{
    public struct WarmupCountdown :IComponentData
    {
        /// <summary>
        /// Counts frames, not seconds.
        /// </summary>
        public int FramesRemaining;
    }
}
namespace TorneMex.ECS.Components.Health
{
    public struct HealthData :IComponentData
    {
        public float Current;
        public float Max;
    }
}
namespace TorneMex.ECS.Components.Health
{
    /// <summary>
    /// Up to four damage entries fit inline before the buffer spills to heap memory; several hits
    /// can stack up before they are applied.
    /// </summary>
    [InternalBufferCapacity(4)]
    public struct PendingDamage : IBufferElementData
    {
        public float Amount;
    }
}
namespace TorneMex.ECS.Components.Health
{
    /// <summary>
    /// Up to four heal entries fit inline before the buffer spills to heap memory.
    /// </summary>
    [InternalBufferCapacity(4)]
    public struct PendingHeal : IBufferElementData
    {
        public float Amount;
    }
}
namespace TorneMex.ECS.Components.Player
{
    public struct PlayerInputData :IComponentData
    {
        public float2 Move;
    }
}
namespace TorneMex.ECS.Components.Player
{
    public struct PlayerPositionData :IComponentData
    {
        public float3 Value;
    }
}
namespace TorneMex.ECS.Components.Projectile
{
    public struct ProjectileDamageData :IComponentData
    {
        public float Amount;
    }
}
namespace TorneMex.ECS.Components.Projectile
{
    public struct ProjectileLifetimeData :IComponentData
    {
        public float Remaining;
    }
}
namespace TorneMex.ECS.Components.Projectile
{
    public struct ProjectileMovementData :IComponentData
    {
        public float3 Direction;
        public float Speed;
    }
}
namespace TorneMex.ECS.Components.Projectile
{
    public struct SpellProjectileChild : IBufferElementData
    {
        public BlobAssetReference<global::TorneMex.ECS.Components.Status.EffectBlob> Config;
    }
}
namespace TorneMex.ECS.Components.Projectile
{
    public struct SpellProjectileHit :IComponentData
    {
        public BlobAssetReference<global::TorneMex.ECS.Components.Status.EffectBlob> Config;
        public float3 SpawnOrigin;
        /// <summary>
        /// Holds the squared hit radius, so a hit test can compare squared distances without a
        /// square root; a radius of 0.5 is stored as 0.25.
        /// </summary>
        public float HitRadiusSq;
        /// <summary>
        /// Squared, like HitRadiusSq: a 20 unit maximum travel distance from SpawnOrigin is stored
        /// as 400.
        /// </summary>
        public float MaxDistanceSq;
        public float DamageMultiplier;
        public global::FMOD.GUID OnHitSfxGuid;
    }
}
namespace TorneMex.ECS.Components.Projectile
{
    public struct SpellProjectileHitEvent
    {
        public float3 Position;
        public global::FMOD.GUID HitSfxGuid;
    }
}
namespace TorneMex.ECS.Components.Shared
{
    public struct EntityTypeData :IComponentData
    {
        public global::TorneMex.ECS.Components.Status.TargetType Value;
    }
}
namespace TorneMex.ECS.Components.Shared
{
    public static class PhysicsLayers
    {
        /// <summary>
        /// Each layer is a single distinct bit, so layers combine with bitwise OR into collision
        /// masks; Player | Enemy is 1 + 4 = 5.
        /// </summary>
        public const uint Player = 1u << 0;
        public const uint Projectile = 1u << 1;
        public const uint Enemy = 1u << 2;
    }
}
namespace TorneMex.ECS.Components.Spawning
{
    public struct PendingSpawn : IBufferElementData
    {
        public int DefinitionIndex;
        public float3 Position;
    }
}
namespace TorneMex.ECS.Components.Spawning
{
    public struct SpawnEntryState : IBufferElementData
    {
        public int DefinitionIndex;
        public float StartTime;
        public float EndTime;
        public float SpawnRate;
        /// <summary>
        /// Carries fractional spawns between updates; at a SpawnRate of 2.5 per second the whole
        /// part of the accumulated total is spawned and the remainder is kept.
        /// </summary>
        public float Accumulator;
        public bool IsHorde;
        public int HordeCount;
        /// <summary>
        /// Set once the horde has been released, so a horde entry fires a single time within its
        /// window.
        /// </summary>
        public bool HordeFired;
    }
}
namespace TorneMex.ECS.Components.Spawning
{
    public enum SpawnShape : byte
    {
        Ring,
        HorizontalBand
    }
}
namespace TorneMex.ECS.Components.Spawning
{
    public struct SpawnTimerData :IComponentData
    {
        /// <summary>
        /// Seconds since spawning started; compared against each entry's StartTime and EndTime.
        /// </summary>
        public float ElapsedTime;
        public int MaxAlive;
        /// <summary>
        /// Unsigned seed; Unity.Mathematics.Random rejects a zero seed.
        /// </summary>
        public uint RngSeed;
        /// <summary>
        /// Selects whether the Ring or the Band fields below apply.
        /// </summary>
        public SpawnShape Shape;
        public float RingMinRadius;
        public float RingMaxRadius;
        public float BandMinXOffset;
        public float BandMaxXOffset;
        public float BandMinZ;
        public float BandMaxZ;
    }
}
namespace TorneMex.ECS.Components.Status
{
    public enum DeliveryType : byte
    {
        Aoe,
        Chain,
        PersistentAoe,
        Projectile,
        Line
    }
}
namespace TorneMex.ECS.Components.Status
{
    /// <summary>
    /// Plain struct referenced through BlobAssetReference, so the config is read-only shared data
    /// once it is built into a blob.
    /// </summary>
    [Serializable]
    public struct EffectBlob
    {
        public DeliveryType Delivery;
        public TargetType Target;
        public StatusFlags Statuses;
        public float Radius;
        public float ChainRange;
        /// <summary>
        /// Number of jumps used by chain delivery.
        /// </summary>
        public int MaxChains;
        /// <summary>
        /// Factor applied to damage on each chain jump; 0.5 with 40 damage gives 40, 20, 10.
        /// </summary>
        public float DamageJumpMultiplier;
        public float PersistDuration;
        public float TickInterval;
        public float LineLength;
        public float Damage;
        public float BurnDamagePerTick;
        public float BurnTickInterval;
        public float BurnDuration;
        public float HealAmount;
        public float SlowMultiplier;
        public float SlowDuration;
        public float OiledDuration;
        public float ElectrifiedDuration;
        public float KnockbackForce;
        public float KnockbackDuration;
    }
}
namespace TorneMex.ECS.Components.Status
{
    /// <summary>
    /// Lets status components with a countdown be handled through one generic accessor.
    /// </summary>
    public interface IStatusState : IComponentData
    {
        float GetRemaining();
        void SetRemaining(float value);
    }
}
namespace TorneMex.ECS.Components.Status
{
    public struct SlowState :IComponentData
    {
        public float SpeedMultiplier;
        public float RemainingDuration;
    }
}
namespace TorneMex.ECS.Components.Status
{
    /// <summary>
    /// Bit flags, so one effect can carry several statuses at once; Damage | Burn | Slow is 1 + 2 +
    /// 8 = 11. Each value is a distinct power of two and the byte has room for one more flag, 128.
    /// </summary>
    [Flags]
    public enum StatusFlags : byte
    {
        None = 0,
        Damage = 1,
        Burn = 2,
        Heal = 4,
        Slow = 8,
        Oiled = 16,
        Electrified = 32,
        Knockback = 64
    }
}
namespace TorneMex.ECS.Components.Status
{
    public struct StatusTintConfig :IComponentData
    {
        public float4 Base;
        public float4 Slowed;
        public float4 Oiled;
        public float4 Electrified;
        public float4 Burned;
    }
}
namespace TorneMex.ECS.Components.Status
{
    public enum TargetType : byte
    {
        Enemy,
        Player,
        All
    }
}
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
}
namespace TorneMex.ECS.Components.Xp
{
    public struct XpOrbConfig :IComponentData
    {
        public float MagnetRadius;
        public float CollectRadius;
        public float MagnetSpeed;
        public int DefaultXpReward;
        public Entity OrbPrefab;
    }
}
namespace TorneMex.ECS.Components.Xp
{
    public struct XpOrbValue :IComponentData
    {
        public int Value;
    }
}
namespace TorneMex.ECS.Components.Xp
{
    public struct XpRewardEntry : IBufferElementData
    {
        public FixedString64Bytes EnemyId;
        public int XpValue;
    }
}
namespace TorneMex.ECS.Systems.Effects.Delivery
{
    internal struct AoeHitData
    {
        public float3 Origin;
        /// <summary>
        /// Squared radius; a radius of 3 is stored as 9.
        /// </summary>
        public float RadiusSq;
    }
}
namespace TorneMex.ECS.Systems.Effects.Delivery
{
    public struct ChainSegmentDebug
    {
        public float3 From;
        public float3 To;
    }
}
namespace TorneMex.ECS.Systems.Effects.Delivery
{
    internal struct LineHitData
    {
        public float3 Origin;
        public float3 Direction;
        public float Length;
        /// <summary>
        /// Squared half width of the line, so a 1 unit wide line stores 0.25 and is compared
        /// against squared perpendicular distances.
        /// </summary>
        public float HalfWidthSq;
    }
}
namespace TorneMex.ECS.Systems.Health
{
    public struct DamageNumberEvent
    {
        public Unity.Mathematics.float3 Position;
        public float Amount;
    }
}
#pragma warning restore 1591
