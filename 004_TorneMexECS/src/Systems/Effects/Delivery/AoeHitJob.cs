/*
 * Applies pending area hits to each entity whose DeadTag is disabled. For each such entity the job
 * walks every hit, skips hits whose origin is outside the squared radius or whose configured
 * target type does not match the entity's type, and passes the rest to StatusUtility.Apply with
 * that hit's multiplier.
 */
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Health;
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
    [BurstCompile]
    [WithDisabled(typeof(DeadTag))]
    internal partial struct AoeHitJob : IJobEntity
    {
        /// <summary>
        /// Hits, Configs and Multipliers are read by the same index i, so Configs and Multipliers
        /// must be at least as long as Hits.
        /// </summary>
        [ReadOnly] public NativeArray<AoeHitData> Hits;
        [ReadOnly] public NativeArray<BlobAssetReference<EffectBlob>> Configs;
        [ReadOnly] public NativeArray<float> Multipliers;
        public EntityCommandBuffer.ParallelWriter Ecb;

        private void Execute([ChunkIndexInQuery] int sortKey, Entity entity, in LocalTransform transform, in EntityTypeData entityType)
        {
            for (int i = 0; i < Hits.Length; i++)
            {
                // Squared distances avoid a square root, and an entity exactly on the radius still
                // counts as hit.
                if (math.distancesq(Hits[i].Origin, transform.Position) > Hits[i].RadiusSq) continue;
                ref EffectBlob config = ref Configs[i].Value;
                if (config.Target != TargetType.All && config.Target != entityType.Value) continue;
                StatusUtility.Apply(ref Ecb, sortKey, entity, ref config, transform.Position, Hits[i].Origin, Multipliers[i]);
            }
        }
    }
}
