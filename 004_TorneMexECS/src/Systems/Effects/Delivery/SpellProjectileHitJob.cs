/*
 * Runs over spell projectile entities and decides each one's fate for the frame: a projectile that
 * has strayed past its allowed squared distance from its spawn point is removed, otherwise the
 * nearest enemy of the configured target type inside the hit radius is looked up in the shared
 * enemy arrays. On a hit it applies the effect blob through StatusUtility, enqueues a hit event,
 * turns each child config into a new delivery entity and destroys the projectile. All entity
 * changes are recorded in the parallel command buffer and take effect only when it plays back.
 */
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Shared;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Effects.Utils;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    /// <summary>
    /// Detects when a spell projectile reaches its target or travels too far.
    ///
    /// On successful hit:
    ///   - Applies the on-hit EffectBlob to the nearest qualifying enemy
    ///   - Queues a hit event carrying the hit position and on-hit sound
    ///   - Spawns any SpellProjectileChild entries as new delivery requests
    ///   - Destroys the projectile entity
    ///
    /// On max distance exceeded (projectile fizzles without hitting):
    ///   - Destroys the projectile entity (no effects, no children)
    /// </summary>
    [BurstCompile]
    [WithAll(typeof(SpellProjectileTag))]
    internal partial struct SpellProjectileHitJob : IJobEntity
    {
        /// <summary>
        /// Parallel arrays where index i in each describes the same enemy; the search loop is
        /// bounded by Enemies.Length, so the other two must be at least that long and in the same
        /// order.
        /// </summary>
        [ReadOnly] public NativeArray<Entity>              Enemies;
        [ReadOnly] public NativeArray<LocalTransform>      EnemyTransforms;
        [ReadOnly] public NativeArray<EntityTypeData>      EnemyTypes;
        /// <summary>
        /// Every command is recorded with the chunk index as sort key, which keeps playback order
        /// deterministic across worker threads.
        /// </summary>
        public EntityCommandBuffer.ParallelWriter          Ecb;
        public NativeQueue<SpellProjectileHitEvent>.ParallelWriter HitEvents;

        private void Execute(
            [ChunkIndexInQuery] int sortKey,
            Entity projectile,
            in LocalTransform transform,
            in SpellProjectileHit hit,
            in ProjectileMovementData movement,
            in DynamicBuffer<SpellProjectileChild> children)
        {
            float3 currentPos = transform.Position;

            // ── Max distance check ─────────────────────────────────────────────
            if (math.distancesq(currentPos, hit.SpawnOrigin) > hit.MaxDistanceSq)
            {
                // Squared distances avoid a square root: with MaxDistanceSq 400 (20 units), a
                // projectile 21 units out (441) fizzles with no effect, event or children, while
                // one exactly at 20 units still goes on to the hit test.
                Ecb.DestroyEntity(sortKey, projectile);
                return;
            }

            // ── Hit detection ──────────────────────────────────────────────────
            var config = hit.Config;
            // A ref into the blob avoids copying the effect data, so the blob asset must stay
            // alive while the job runs.
            ref var effect = ref config.Value;

            int nearestIndex = FindNearestTarget(currentPos, hit.HitRadiusSq, effect.Target);
            // The projectile is left untouched and is tested again on the next run.
            if (nearestIndex < 0) return; // no qualifying enemy in range yet

            float3 enemyPos   = EnemyTransforms[nearestIndex].Position;
            float3 sourcePos  = currentPos - movement.Direction; // approximate hit source, back along the travel direction
            Entity targetEnemy = Enemies[nearestIndex];

            // ── Apply on-hit status ────────────────────────────────────────────
            StatusUtility.Apply(ref Ecb, sortKey, targetEnemy, ref effect, enemyPos, sourcePos, hit.DamageMultiplier);

            // The event carries the enemy's position rather than the projectile's.
            HitEvents.Enqueue(new SpellProjectileHitEvent
            {
                Position   = enemyPos,
                HitSfxGuid = hit.OnHitSfxGuid
            });

            // ── Spawn chain projectile children ───────────────────────────────
            SpawnOnHitChildren(sortKey, hit.DamageMultiplier, children, currentPos, movement.Direction);

            // Children are separate entities created earlier in the same buffer, so destroying the
            // projectile does not affect them.
            Ecb.DestroyEntity(sortKey, projectile);
        }

        private int FindNearestTarget(
            float3 pos,
            float  radiusSq,
            TargetType target)
        {
            int   nearest   = -1;
            // Seeding the best distance with radiusSq makes the radius the cutoff; because the
            // test is <=, an enemy exactly on the edge counts and, on equal distances, the later
            // index wins (two enemies at distSq 3 with radiusSq 4 give the second).
            float bestDistSq = radiusSq;

            for (int i = 0; i < Enemies.Length; i++)
            {
                // TargetType.All accepts any enemy; any other value must equal the enemy's type
                // exactly.
                if (target != TargetType.All && target != EnemyTypes[i].Value)
                    continue;

                float distSq = math.distancesq(pos, EnemyTransforms[i].Position);
                if (distSq <= bestDistSq)
                {
                    bestDistSq = distSq;
                    nearest    = i;
                }
            }

            // Stays -1 when nothing qualifies, including when the enemy arrays are empty.
            return nearest;
        }

        private void SpawnOnHitChildren(
            int    sortKey,
            float  damageMultiplier,
            DynamicBuffer<SpellProjectileChild> children,
            float3 origin,
            float3 projectileDir)
        {
            for (int i = 0; i < children.Length; i++)
            {
                var childRef         = children[i].Config;
                ref var childConfig  = ref childRef.Value;
                // The entity is created before the delivery type is known, so the default case
                // destroys it to leave nothing behind for unhandled types.
                Entity child         = Ecb.CreateEntity(sortKey);

                switch (childConfig.Delivery)
                {
                    case DeliveryType.Aoe:
                        Ecb.AddComponent<AoeDeliveryRequest>(sortKey, child,
                            new AoeDeliveryRequest { Origin = origin, Config = childRef, DamageMultiplier = damageMultiplier });
                        break;

                    case DeliveryType.Chain:
                        Ecb.AddComponent<ChainDeliveryRequest>(sortKey, child,
                            new ChainDeliveryRequest { Origin = origin, Config = childRef, DamageMultiplier = damageMultiplier });
                        break;

                    case DeliveryType.PersistentAoe:
                        // Persistent AoE is added as an already-running delivery, with lifetime
                        // and tick interval copied from the child config and the tick timer
                        // starting at zero.
                        Ecb.AddComponent<PersistentAoeDelivery>(sortKey, child, new PersistentAoeDelivery
                        {
                            Origin             = origin,
                            RemainingLifetime  = childConfig.PersistDuration,
                            TickInterval       = childConfig.TickInterval,
                            TimeSinceLastTick  = 0f,
                            Config             = childRef,
                            DamageMultiplier   = damageMultiplier,
                        });
                        break;

                    case DeliveryType.Line:
                        // Only line deliveries take the projectile's direction; every child starts
                        // at the projectile's position, not the enemy's.
                        Ecb.AddComponent<LineDeliveryRequest>(sortKey, child,
                            new LineDeliveryRequest
                            {
                                Origin    = origin,
                                Direction = projectileDir,
                                DamageMultiplier = damageMultiplier,
                                Config    = childRef
                            });
                        break;

                    default:
                        Ecb.DestroyEntity(sortKey, child);
                        break;
                }
            }
        }
    }
}
