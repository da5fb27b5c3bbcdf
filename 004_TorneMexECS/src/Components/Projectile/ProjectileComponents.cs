/*
 * Projectile data: damage amount, remaining lifetime, and a direction with a speed.
 * SpellProjectileHit stores the hit radius and the maximum travel from SpawnOrigin already
 * squared. For example, a hit radius of 0.5 is stored as 0.25. SpellProjectileChild buffers
 * further effect blobs. SpellProjectileHitEvent is the plain struct that SpellProjectileHitBridge
 * dequeues to play its sound.
 */
using TorneMex.ECS.Components.Status;
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Projectile
{
    public struct ProjectileDamageData :IComponentData
    {
        public float Amount;
    }

    public struct ProjectileLifetimeData :IComponentData
    {
        public float Remaining;
    }

    public struct ProjectileMovementData :IComponentData
    {
        public float3 Direction;
        public float Speed;
    }

    public struct SpellProjectileChild : IBufferElementData
    {
        public BlobAssetReference<EffectBlob> Config;
    }

    public struct SpellProjectileHit :IComponentData
    {
        public BlobAssetReference<EffectBlob> Config;
        public float3 SpawnOrigin;
        public float HitRadiusSq;
        public float MaxDistanceSq;
        public float DamageMultiplier;
        public FMOD.GUID OnHitSfxGuid;
    }

    public struct SpellProjectileHitEvent
    {
        public float3 Position;
        public FMOD.GUID HitSfxGuid;
    }
}
