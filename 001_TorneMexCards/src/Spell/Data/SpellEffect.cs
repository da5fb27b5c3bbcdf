using System;
using TorneMex.ECS.Components.Status;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;

namespace TorneMex.Cards.Spell.Data
{
    [Serializable]
    public sealed class SpellEffect
    {
        /// <summary>
        /// The default is a Projectile that targets enemies with a damage jump multiplier of 1.
        /// </summary>
        [SerializeField] private EffectBlob _config = new()
        {
            Delivery = DeliveryType.Projectile,
            Target   = TargetType.Enemy,
            DamageJumpMultiplier = 1
        };

        [Header("Visual")]
        [SerializeField] private GameObject _vfxPrefab;

        /// <summary>
        /// One blob per effect instance, so every cast of the same card shares it.
        /// </summary>
        private readonly SpellEffectBlobCache _blobCache = new();

        public float ProjectileSpeed;
        public float ProjectileLifetime;
        public float ProjectileHitRadius;
        public float ProjectileMaxDistance;
        public DeliveryType Delivery => _config.Delivery;
        public TargetType Target => _config.Target;
        public StatusFlags Statuses => _config.Statuses;
        public float Radius => _config.Radius;
        public float ChainRange => _config.ChainRange;
        public float PersistDuration => _config.PersistDuration;
        public float TickInterval => _config.TickInterval;
        public float LineLength => _config.LineLength;
        public float BurnDuration => _config.BurnDuration;
        public float SlowDuration => _config.SlowDuration;
        public float OiledDuration => _config.OiledDuration;
        public float ElectrifiedDuration => _config.ElectrifiedDuration;
        public float KnockbackDuration => _config.KnockbackDuration;

        /// <summary>
        /// Indices into the card's <c>_effects</c> array spawned on each damaging hit of this
        /// effect. The chained effect carries its own delivery; empty = self-contained.
        /// </summary>
        public int[] OnHitEffectIndices = Array.Empty<int>();

        public GameObject VfxPrefab => _vfxPrefab;

        /// <summary>
        /// Per-effect spawn resolution. Only <c>Line</c> and <c>Aoe</c> read the player
        /// position (effect starts where the player is, facing the aim point); the other
        /// deliveries use the aim point verbatim.
        /// </summary>
        public (float3 spawnPoint, float3 direction) ResolveSpawn(
            float3 aim,
            float3 playerPos)
        {
            // Falling back to +Z when the aim equals the player position avoids a zero direction;
            // other deliveries return a zero direction.
            bool isAreaDelivery = _config.Delivery == DeliveryType.Line
                                  || _config.Delivery == DeliveryType.Aoe;

            return isAreaDelivery
                ? (playerPos, math.normalizesafe(aim - playerPos, new float3(0f, 0f, 1f)))
                : (aim, float3.zero);
        }

        /// <summary>
        /// Radius for VFX scaling: 1 for Line deliveries, otherwise the effect radius.
        /// </summary>
        public float VisualRadius
        {
            get
            {
                // The Aoe arm and the default arm both return Radius.
                return _config.Delivery switch
                {
                    DeliveryType.Line       => 1f,
                    DeliveryType.Aoe => _config.Radius,
                    _ => _config.Radius
                };
            }
        }

        /// <summary>
        /// Longest status duration this effect will drive, or the persist duration of a zone
        /// when that is longer.
        /// </summary>
        public float Duration
        {
            get
            {
                // Only PersistentAoe deliveries count PersistDuration; an effect with no zone and no
                // flagged status returns 0.
                float max = _config.Delivery == DeliveryType.PersistentAoe ? _config.PersistDuration : 0f;

                // A duration counts only when its status flag is set, so a configured but
                // unflagged duration is ignored.
                if ((_config.Statuses & StatusFlags.Burn) != 0 && _config.BurnDuration > max) max = _config.BurnDuration;
                if ((_config.Statuses & StatusFlags.Slow)  != 0 && _config.SlowDuration > max) max = _config.SlowDuration;
                if ((_config.Statuses & StatusFlags.Oiled)   != 0 && _config.OiledDuration > max) max = _config.OiledDuration;
                if ((_config.Statuses & StatusFlags.Electrified) != 0 && _config.ElectrifiedDuration > max) max = _config.ElectrifiedDuration;
                if ((_config.Statuses & StatusFlags.Knockback) != 0 && _config.KnockbackDuration > max) max = _config.KnockbackDuration;

                return max;
            }
        }

        internal BlobAssetReference<EffectBlob> GetOrCreateBlob() => _blobCache.GetOrCreate(_config);

        public void DisposeBlob() => _blobCache.Dispose();
    }

    /// <summary>
    /// Owns the EffectBlob produced from a SpellEffect's editable config. The blob is
    /// allocated once on first use and reused across every request that spawns from
    /// the same SpellEffect — avoids per-cast Allocator.Persistent leaks.
    /// </summary>
    public sealed class SpellEffectBlobCache
    {
        private BlobAssetReference<EffectBlob> _blob;

        /// <summary>
        /// Config is read only on first creation; later edits to the config are not picked up until
        /// Dispose.
        /// </summary>
        public BlobAssetReference<EffectBlob> GetOrCreate(EffectBlob config)
        {
            if (_blob.IsCreated)
            {
                return _blob;
            }

            BlobBuilder builder = new(Unity.Collections.Allocator.Persistent);
            ref EffectBlob root = ref builder.ConstructRoot<EffectBlob>();
            root = config;

            _blob = builder.CreateBlobAssetReference<EffectBlob>(Unity.Collections.Allocator.Persistent);
            // The builder's scratch memory is freed once the blob has been copied out.
            builder.Dispose();
            return _blob;
        }

        public void Dispose()
        {
            if (!_blob.IsCreated)
            {
                return;
            }

            _blob.Dispose();
            // Reset to default so IsCreated reads false and a repeated Dispose returns early.
            _blob = default;
        }
    }
}
