/*
 * Orbs within the collect radius of the cached player position have their value appended to the
 * pending collection buffer and are queued for destruction, while orbs within the magnet radius
 * step toward the player. OnUpdate reads the player position, orb config and collection entity
 * from singletons and passes squared radii to a parallel job. All structural changes go through
 * the end-of-simulation command buffer, so destroyed orbs and appended amounts only take effect at
 * its playback.
 */
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Xp;
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Xp
{
    /// <summary>
    /// Pulls XP orbs toward the player when within the magnet radius, collects them when close,
    /// and appends their value to the singleton PendingXpCollection buffer.
    /// Uses the configured global radii so magnet/collect ranges are consistent.
    /// ECB + AppendToBuffer writes are parallel-safe via ParallelWriter.
    /// </summary>
    [UpdateInGroup(typeof(XpSystemGroup))]
    [BurstCompile]
    public partial struct XpOrbMagnetSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // The update is skipped until all four singletons exist, so the singleton reads below
            // do not hit a missing one.
            state.RequireForUpdate<PlayerPositionData>();
            state.RequireForUpdate<XpOrbConfig>();
            state.RequireForUpdate<PendingXpCollection>();
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var playerPos = SystemAPI.GetSingleton<PlayerPositionData>().Value;
            var config = SystemAPI.GetSingleton<XpOrbConfig>();
            var collectionEntity = SystemAPI.GetSingletonEntity<PendingXpCollection>();
            float dt = state.WorldUnmanaged.Time.DeltaTime;

            var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
            var ecb = ecbSingleton
                .CreateCommandBuffer(state.WorldUnmanaged)
                .AsParallelWriter();

            // Squared radii let the job compare against lengthsq without a square root; for
            // example, MagnetRadius 5 gives 25, so an orb at distance 4 (distSq 16) is pulled.
            state.Dependency = new MagnetAndCollectJob
            {
                PlayerPosition    = playerPos,
                MagnetRadiusSq    = config.MagnetRadius * config.MagnetRadius,
                CollectRadiusSq   = config.CollectRadius * config.CollectRadius,
                MagnetSpeed       = config.MagnetSpeed,
                DeltaTime         = dt,
                CollectionEntity  = collectionEntity,
                Ecb               = ecb
            }.ScheduleParallel(state.Dependency);
        }

        [BurstCompile]
        [WithAll(typeof(XpOrbTag))]
        private partial struct MagnetAndCollectJob : IJobEntity
        {
            public float3 PlayerPosition;
            public float MagnetRadiusSq;
            public float CollectRadiusSq;
            public float MagnetSpeed;
            public float DeltaTime;
            public Entity CollectionEntity;
            public EntityCommandBuffer.ParallelWriter Ecb;

            public void Execute(
                [ChunkIndexInQuery] int sortKey,
                Entity entity,
                ref LocalTransform transform,
                in XpOrbValue orbValue)
            {
                float3 toPlayer = PlayerPosition - transform.Position;
                float distSq = math.lengthsq(toPlayer);

                // Collection is tested first, so an orb inside both radii is collected rather than
                // moved.
                if (distSq <= CollectRadiusSq)
                {
                    Ecb.AppendToBuffer(sortKey, CollectionEntity,
                        new PendingXpCollection { Amount = orbValue.Value });
                    Ecb.DestroyEntity(sortKey, entity);
                    return;
                }

                if (distSq <= MagnetRadiusSq)
                {
                    float3 dir = math.normalizesafe(toPlayer);
                    // The step length is MagnetSpeed times DeltaTime whatever the distance; for
                    // example, speed 10 at dt 0.02 moves 0.2 units.
                    transform.Position += dir * MagnetSpeed * DeltaTime;
                }
            }
        }
    }
}
