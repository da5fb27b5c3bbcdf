/*
 * Turns line-shaped delivery requests into hit work each frame. Requests are gathered by a helper
 * that also receives the end-of-simulation command buffer. Each request's geometry, effect blob
 * and damage multiplier are copied into three index-aligned arrays. A parallel LineHitJob consumes
 * those arrays and records its results through the buffer's parallel writer.
 */
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Systems.Effects.Utils;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    [BurstCompile][UpdateInGroup(typeof(CombatSystemGroup))]
    public partial struct LineDeliverySystem : ISystem
    {
        private EntityQuery _requestQuery;

        public void OnCreate(ref SystemState state)
        {
            _requestQuery = new EntityQueryBuilder(Allocator.Temp)
                .WithAll<LineDeliveryRequest>().Build(ref state);

            // The update is skipped on frames where no request entities exist.
            state.RequireForUpdate(_requestQuery);
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
            // Commands recorded here and in the job are played back at the end of simulation, not
            // immediately.
            var ecb = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged);

            var requests = DeliveryUtility.CollectAndDestroy<LineDeliveryRequest>(_requestQuery, ecb);

            var hits = new NativeArray<LineHitData>(requests.Length, Allocator.TempJob);
            var configs = new NativeArray<BlobAssetReference<ECS.Components.Status.EffectBlob>>(requests.Length, Allocator.TempJob);
            var multipliers = new NativeArray<float>(requests.Length, Allocator.TempJob);

            // Index i in hits, configs and multipliers always refers to the same request.
            for (int i = 0; i < requests.Length; i++)
            {
                ref var config = ref requests[i].Config.Value;

                // HalfWidthSq holds the radius squared, so a radius of 2 gives 4.
                hits[i] = new LineHitData
                {
                    Origin = requests[i].Origin,
                    Direction = requests[i].Direction,
                    Length = config.LineLength,
                    HalfWidthSq = config.Radius * config.Radius
                };
                configs[i] = requests[i].Config;
                multipliers[i] = requests[i].DamageMultiplier;
            }

            // Freed here because every value the job needs has already been copied into the three
            // arrays.
            requests.Dispose();

            state.Dependency = new LineHitJob
            {
                Hits = hits,
                Configs = configs,
                Multipliers = multipliers,
                Ecb = ecb.AsParallelWriter()
            }.ScheduleParallel(state.Dependency);

            // Disposal is chained to the job's handle, so the arrays stay alive until the job
            // finishes.
            hits.Dispose(state.Dependency);
            configs.Dispose(state.Dependency);
            multipliers.Dispose(state.Dependency);
        }
    }
}
