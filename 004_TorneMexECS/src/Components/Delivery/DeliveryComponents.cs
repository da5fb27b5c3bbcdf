/*
 * Requests for delivering an effect configured by an EffectBlob. The area, chain and line requests
 * each carry an origin, the blob reference and a damage multiplier. PersistentAoeDelivery adds a
 * remaining lifetime and a tick timer for an area that lasts. ChainBounceEvent is a plain struct
 * with a bounce position and sound GUID. PendingPersistentAoeEnded is the buffer that
 * SpellPersistentAoeEndBridge drains to signal that a zone ended.
 */
using TorneMex.ECS.Components.Status;
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Components.Delivery
{
    public struct AoeDeliveryRequest :IComponentData
    {
        public float3 Origin;
        public BlobAssetReference<EffectBlob> Config;
        public float DamageMultiplier;
    }

    public struct ChainBounceEvent
    {
        public float3 WorldPos;
        public FMOD.GUID SfxGuid;
    }

    public struct ChainDeliveryRequest :IComponentData
    {
        public float3 Origin;
        public BlobAssetReference<EffectBlob> Config;
        public float DamageMultiplier;
        public FMOD.GUID SfxGuid;
    }

    public struct LineDeliveryRequest :IComponentData
    {
        public float3 Origin;
        public float3 Direction;
        public BlobAssetReference<EffectBlob> Config;
        public float DamageMultiplier;
    }

    public struct PendingPersistentAoeEnded : IBufferElementData
    {
        public Entity Zone;
    }

    public struct PersistentAoeDelivery :IComponentData
    {
        public float3 Origin;
        public float RemainingLifetime;
        public float TickInterval;
        public float TimeSinceLastTick;
        public BlobAssetReference<EffectBlob> Config;
        public float DamageMultiplier;
    }
}
