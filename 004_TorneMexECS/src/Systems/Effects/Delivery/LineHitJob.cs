/*
 * Applies line-shaped hits to living entities in a parallel job. Each entity is tested against
 * every hit as a segment on the XZ plane. Hits are then filtered by their configured target type
 * and passed to StatusUtility.Apply, which writes through the shared parallel command buffer.
 */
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
    internal partial struct LineHitJob : IJobEntity
    {
        /// <summary>
        /// Configs and Multipliers are read at the same index as Hits, so each needs at least
        /// Hits.Length entries.
        /// </summary>
        [ReadOnly] public NativeArray<LineHitData> Hits;
        [ReadOnly] public NativeArray<BlobAssetReference<EffectBlob>> Configs;
        [ReadOnly] public NativeArray<float> Multipliers;
        public EntityCommandBuffer.ParallelWriter Ecb;
        
        private void Execute(
            [ChunkIndexInQuery] int sortKey, 
            Entity entity, 
            in LocalTransform transform,
            in EntityTypeData entityType)
        {
            // Optimization: Alive entities only (WithDisabled<DeadTag>)

            for (var i = 0; i < Hits.Length; i++)
            {
                var attack = Hits[i];

                var toTarget = transform.Position - attack.Origin;
                toTarget.y = 0;

                // Project onto line direction
                var forward = attack.Direction;
                forward.y = 0;
                // A zero or purely vertical direction falls back to +Z.
                forward = math.normalizesafe(forward, new float3(0, 0, 1));
                    
                var along = math.dot(toTarget, forward);

                // Entities behind the origin or past the end are skipped; with Length 5, along 6
                // fails.
                if (along < 0f || along > attack.Length) 
                    continue;

                var perp = toTarget - forward * along;

                // Squared distance avoids a square root; perp (0.5,0,1) gives 1.25, missing a
                // HalfWidthSq of 1.
                if (math.lengthsq(perp) > attack.HalfWidthSq) 
                    continue;

                ref var config = ref Configs[i].Value;
                
                if (config.Target != TargetType.All && config.Target != entityType.Value)
                    continue;

                // Forward has unit length, so this point sits one unit back toward the origin.
                var hitPosition = transform.Position - forward;
                var multiplier = Multipliers[i];
                
                StatusUtility.Apply(ref Ecb, sortKey, entity, ref config, transform.Position, hitPosition, multiplier);
            }
        }
    }
}
