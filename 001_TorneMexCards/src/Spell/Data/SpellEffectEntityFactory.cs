/*
 * Turns one spell effect from a card into an ECS delivery. Area, chain and line effects become
 * deferred request entities recorded in the command buffer, while persistent areas and projectiles
 * are created at once through the EntityManager. After that, the effect's visual is spawned
 * through the shared VFX pool and an audio signal matched to the delivery type is fired. Hand
 * strength is stored in every delivery as its damage multiplier.
 */
using System;
using TorneMex.Cards.Spell.Events;
using TorneMex.Cards.Spell.Visuals;
using TorneMex.Core.Events;
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Effects.Delivery;
using FMODUnity;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace TorneMex.Cards.Spell.Data
{
    internal static class SpellEffectEntityFactory
    {
        /// <summary>
        /// Makes the missing-pool error log once rather than on every cast. It is reset at
        /// subsystem registration, so it starts false even when domain reload is turned off.
        /// </summary>
        private static bool _warnedNullPool;

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatics()
        {
            _warnedNullPool = false;
        }

        public static Entity CreateRequest(
            EntityCommandBuffer ecb,
            EntityManager em,
            SpellEffect effect,
            SpellCardSO card,
            float3 origin,
            float3 aimDirection,
            float handStrength,
            SignalBus signalBus)
        {
            // The card's whole effect list is kept so that projectile on-hit indices can refer to
            // sibling effects.
            ReadOnlySpan<SpellEffect> siblingSpan = card.Effects;
            var config = effect.GetOrCreateBlob();
            var sfx = card.SfxOnPlay;
            var onHitSfx = card.SfxOnHit;

            // An unknown delivery value throws here, before any VFX or audio work is done.
            Entity created = effect.Delivery switch
            {
                DeliveryType.Aoe => CreateAoe(ecb, effect, config, origin, handStrength),
                DeliveryType.Chain => CreateChain(ecb, config, origin, handStrength, sfx),
                DeliveryType.PersistentAoe => CreatePersistentAoe(em, effect, config, origin, handStrength),
                DeliveryType.Projectile => CreateProjectile(em, effect, config, origin, aimDirection, siblingSpan, handStrength, onHitSfx),
                DeliveryType.Line => CreateLine(ecb, effect, config, origin, aimDirection, handStrength),
                _ => throw new ArgumentOutOfRangeException(),
            };

            // Command-buffer entities are still deferred placeholders at this point. Only
            // projectiles attach VFX to their entity, and those are created directly, so the
            // attachment gets a real entity.
            var vfxFollower = SpawnVfx(card, effect, created, origin, em);
            FireDeliveryAudio(signalBus, card, effect, created, origin, vfxFollower, sfx);

            return created;
        }

        private static Entity CreateAoe(
            EntityCommandBuffer ecb,
            SpellEffect effect,
            BlobAssetReference<EffectBlob> config,
            float3 origin,
            float handStrength)
        {
            // The request exists only once the command buffer plays back. The debug call passes a
            // fixed 2 where persistent areas pass their lifetime.
            var request = ecb.CreateEntity();
            ecb.AddComponent(request, new AoeDeliveryRequest
            {
                Origin = origin,
                Config = config,
                DamageMultiplier = handStrength,
            });

            DeliveryDebugStream.PublishAoe(origin, effect.Radius, 2f);
            return request;
        }

        private static Entity CreateChain(
            EntityCommandBuffer ecb,
            BlobAssetReference<EffectBlob> config,
            float3 origin,
            float handStrength,
            EventReference sfx)
        {
            var request = ecb.CreateEntity();
            // Chain puts the play sound's GUID in its request, which is why FireDeliveryAudio
            // fires no signal for it.
            ecb.AddComponent(request, new ChainDeliveryRequest
            {
                Origin = origin,
                Config = config,
                DamageMultiplier = handStrength,
                SfxGuid = sfx.Guid,
            });

            return request;
        }

        private static Entity CreateLine(
            EntityCommandBuffer ecb,
            SpellEffect effect,
            BlobAssetReference<EffectBlob> config,
            float3 origin,
            float3 direction,
            float handStrength)
        {
            var request = ecb.CreateEntity();
            ecb.AddComponent(request, new LineDeliveryRequest
            {
                Origin = origin,
                Direction = direction,
                Config = config,
                DamageMultiplier = handStrength,
            });

            DeliveryDebugStream.PublishLine(origin, direction, effect.LineLength, effect.Radius, 0.25f);
            return request;
        }

        private static Entity CreatePersistentAoe(
            EntityManager em,
            SpellEffect effect,
            BlobAssetReference<EffectBlob> config,
            float3 origin,
            float handStrength)
        {
            // Created immediately, not through the command buffer, with the tick timer starting at
            // zero and the lifetime taken from PersistDuration.
            var request = em.CreateEntity(typeof(PersistentAoeDelivery));
            em.SetComponentData(request, new PersistentAoeDelivery
            {
                Origin = origin,
                RemainingLifetime = effect.PersistDuration,
                TickInterval = effect.TickInterval,
                TimeSinceLastTick = 0f,
                Config = config,
                DamageMultiplier = handStrength,
            });

            DeliveryDebugStream.PublishAoe(origin, effect.Radius, effect.PersistDuration);
            return request;
        }

        private static Entity CreateProjectile(
            EntityManager em,
            SpellEffect effect,
            BlobAssetReference<EffectBlob> config,
            float3 origin,
            float3 direction,
            ReadOnlySpan<SpellEffect> siblings,
            float handStrength,
            EventReference onHitSfx)
        {
            var entity = em.CreateEntity(
                typeof(LocalTransform),
                typeof(ProjectileTag),
                typeof(ProjectileMovementData),
                typeof(ProjectileLifetimeData),
                typeof(SpellProjectileTag),
                typeof(SpellProjectileHit),
                typeof(SpellProjectileChild));

            em.SetComponentData(entity, LocalTransform.FromPosition(origin));
            em.SetComponentData(entity, new ProjectileMovementData
            {
                Direction = direction,
                Speed     = effect.ProjectileSpeed,
            });
            em.SetComponentData(entity, new ProjectileLifetimeData
            {
                Remaining = effect.ProjectileLifetime,
            });

            // Ranges are stored squared. A max distance of zero or less means no cap and becomes
            // float.MaxValue. For example, 10 becomes 100, and a hit radius of 0.5 becomes 0.25.
            var maxDistSq = effect.ProjectileMaxDistance > 0f
                ? effect.ProjectileMaxDistance * effect.ProjectileMaxDistance
                : float.MaxValue;

            em.SetComponentData(entity, new SpellProjectileHit
            {
                Config             = config,
                SpawnOrigin        = origin,
                HitRadiusSq        = effect.ProjectileHitRadius * effect.ProjectileHitRadius,
                MaxDistanceSq      = maxDistSq,
                DamageMultiplier   = handStrength,
                OnHitSfxGuid       = onHitSfx.Guid,
            });

            // With no max distance set, the drawn length falls back to speed times lifetime; speed
            // 20 for 1.5 seconds draws 30 units.
            DeliveryDebugStream.PublishProjectile(
                origin,
                direction,
                effect.ProjectileMaxDistance > 0f ? effect.ProjectileMaxDistance : effect.ProjectileSpeed * effect.ProjectileLifetime,
                effect.ProjectileHitRadius,
                effect.ProjectileLifetime);

            var children = em.GetBuffer<SpellProjectileChild>(entity);
            // Indices outside the card's effect list are skipped silently, and each valid index
            // adds a child holding that sibling's config blob. For example, indices 1 and 5 on a
            // three-effect card add one child.
            foreach (var idx in effect.OnHitEffectIndices)
            {
                if (idx < 0 || idx >= siblings.Length) continue;
                var subEffect = siblings[idx];
                children.Add(new SpellProjectileChild
                {
                    Config           = subEffect.GetOrCreateBlob(),
                });
            }

            return entity;
        }

        private static GameObject SpawnVfx(
            SpellCardSO card,
            SpellEffect effect,
            Entity entity,
            float3 origin,
            EntityManager em)
        {
            // The effect's own prefab takes priority over the card-wide prefab. With neither set,
            // no VFX spawns and null is returned.
            var prefab = effect.VfxPrefab != null ? effect.VfxPrefab : card.CardVfxPrefab;
            if (prefab == null) return null;

            if (CardVfxPool.Instance == null)
            {
                if (!_warnedNullPool)
                {
                    _warnedNullPool = true;
                    Debug.LogError("CardVfxPool.Instance is null at spell cast time — VFX will not spawn. Ensure a CardVfxPool is present in the Game scene.");
                }
                return null;
            }

            // A projectile gets a follower attached to its moving entity, which is returned for
            // the audio signal. Other deliveries spawn at the origin with the effect's duration
            // and visual radius, and null is returned.
            if (effect.Delivery == DeliveryType.Projectile)
                return CardVfxPool.Instance.SpawnAttached(prefab, entity, em, Vector3.zero);

            CardVfxPool.Instance.Spawn(prefab, origin, effect.Duration, effect.VisualRadius);
            return null;
        }

        private static void FireDeliveryAudio(
            SignalBus signalBus,
            SpellCardSO card,
            SpellEffect effect,
            Entity created,
            float3 origin,
            GameObject vfxFollower,
            EventReference sfx)
        {
            // Joins the card asset name and the delivery type, so a card asset named Fireball with
            // a projectile delivery gives "Fireball.Projectile".
            var debugLabel = $"{card.name}.{effect.Delivery}";

            switch (effect.Delivery)
            {
                case DeliveryType.Projectile:
                    // The follower passed here is null when no prefab was set or no pool existed.
                    signalBus.Fire(new SpellSfxOneShotSignal(origin, vfxFollower, sfx, debugLabel));
                    break;

                case DeliveryType.Aoe:
                case DeliveryType.Line:
                    signalBus.Fire(new SpellSfxOneShotSignal(origin, null, sfx, debugLabel));
                    break;

                case DeliveryType.PersistentAoe:
                    // Persistent areas send the created entity instead of a one-shot, so listeners
                    // know which delivery the sound belongs to.
                    signalBus.Fire(new SpellPersistentAoeStartedSignal(created, origin, sfx, debugLabel));
                    break;

                // Chain fires nothing here; its sfx travels with the delivery request.
            }
        }
    }
}
