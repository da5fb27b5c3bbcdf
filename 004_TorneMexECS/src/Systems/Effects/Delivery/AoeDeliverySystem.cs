/*
 * Gathers every pending area-of-effect delivery request, flattens each into a hit origin and
 * squared radius, its effect config and its damage multiplier, then hands the three parallel
 * arrays to AoeHitJob. The job writes through the end-of-simulation command buffer, so its changes
 * land later in the frame. The arrays are freed only once that job's dependency completes.
 */
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Effects.Utils;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [BurstCompile]
    public partial struct AoeDeliverySystem : ISystem
    {
        private EntityQuery _requestQuery;

        public void OnCreate(ref SystemState state)
        {
            _requestQuery = new EntityQueryBuilder(Allocator.Temp).WithAll<AoeDeliveryRequest>().Build(ref state);
            // Together with the command-buffer requirement below, this keeps OnUpdate from running
            // on frames with no queued requests.
            state.RequireForUpdate(_requestQuery);
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var ecb      = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>().CreateCommandBuffer(state.WorldUnmanaged);
            // The returned native array is owned here and disposed once its fields have been
            // copied out.
            var requests = DeliveryUtility.CollectAndDestroy<AoeDeliveryRequest>(_requestQuery, ecb);

            // TempJob allocation is needed because these arrays outlive OnUpdate and are read by
            // the scheduled job; all three share index i per request.
            var hits        = new NativeArray<AoeHitData>(requests.Length, Allocator.TempJob);
            var configs     = new NativeArray<BlobAssetReference<EffectBlob>>(requests.Length, Allocator.TempJob);
            var multipliers = new NativeArray<float>(requests.Length, Allocator.TempJob);
            for (int i = 0; i < requests.Length; i++)
            {
                ref var cfg   = ref requests[i].Config.Value;
                // Squaring here lets distance checks skip a square root: a radius of 3 is stored
                // as 9.
                hits[i]        = new AoeHitData { Origin = requests[i].Origin, RadiusSq = cfg.Radius * cfg.Radius };
                configs[i]     = requests[i].Config;
                multipliers[i] = requests[i].DamageMultiplier;
            }
            requests.Dispose();

            // A parallel writer is required because the job runs across worker threads and records
            // commands concurrently.
            state.Dependency = new AoeHitJob { Hits = hits, Configs = configs, Multipliers = multipliers, Ecb = ecb.AsParallelWriter() }.ScheduleParallel(state.Dependency);
            // Disposal is chained to the job's dependency; freeing the arrays immediately would
            // release memory the job still reads.
            hits.Dispose(state.Dependency);
            configs.Dispose(state.Dependency);
            multipliers.Dispose(state.Dependency);
        }
    }
}
