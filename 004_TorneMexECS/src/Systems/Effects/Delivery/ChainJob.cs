/*
 * Runs one chain per request. Each jump goes from the last hit position to the nearest unvisited
 * enemy inside ChainRange, applies the effect, queues a bounce audio event, and queues a debug
 * segment when enabled. The damage multiplier is scaled by DamageJumpMultiplier after every jump.
 * A chain ends after MaxChains jumps or when no unvisited enemy is in range.
 */
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Effects.Utils;
using FMOD;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    [BurstCompile]
    internal struct ChainJob : IJobParallelFor
    {
        [ReadOnly] public NativeArray<ChainDeliveryRequest> Requests;
        [ReadOnly] public NativeArray<Entity> EnemyEntities;
        [ReadOnly] public NativeArray<LocalTransform> EnemyTransforms;
        public EntityCommandBuffer.ParallelWriter Ecb;
        public NativeQueue<ChainSegmentDebug>.ParallelWriter DebugSegments;
        public bool EmitDebugSegments;
        public NativeQueue<ChainBounceEvent>.ParallelWriter Bounces;

        public void Execute(int index)
        {
            var req = Requests[index];
            ref var config = ref req.Config.Value;
            if (EnemyEntities.Length == 0) return;

            // Squaring the range lets FindNearest compare squared distances without square roots.
            float rangeSq = config.ChainRange * config.ChainRange;
            float currentMult = req.DamageMultiplier;
            float3 lastPos = req.Origin;
            GUID sfx = req.SfxGuid;
            // Holds the enemy indices already struck, so a chain never hits the same enemy twice;
            // the Temp set is freed at the end of Execute.
            var visited = new NativeHashSet<int>(config.MaxChains, Allocator.Temp);

            for (int j = 0; j < config.MaxChains; j++)
            {
                int nearest = FindNearest(lastPos, rangeSq, in visited);
                if (nearest < 0) break;

                float3 hitPos = EnemyTransforms[nearest].Position;
                // lastPos is passed as the source position of this jump: the request origin for
                // the first jump, the previous enemy afterwards.
                StatusUtility.Apply(ref Ecb, index, EnemyEntities[nearest], ref config, hitPos, lastPos, currentMult);
                Bounces.Enqueue(new ChainBounceEvent { WorldPos = hitPos, SfxGuid = sfx });
                if (EmitDebugSegments)
                    DebugSegments.Enqueue(new ChainSegmentDebug { From = lastPos, To = hitPos });

                visited.Add(nearest);
                lastPos = hitPos;
                // Example: with a starting multiplier of 1 and a jump multiplier of 0.8, the jumps
                // apply 1, 0.8 and then 0.64.
                currentMult *= config.DamageJumpMultiplier;
            }

            visited.Dispose();
        }

        /// <summary>
        /// Linear scan over all enemies. Starting minSq at rangeSq means only enemies strictly
        /// inside the range qualify, and a result of -1 means none did. On equal distances the
        /// lower index wins.
        /// </summary>
        private int FindNearest(float3 from, float rangeSq, in NativeHashSet<int> visited)
        {
            int found = -1;
            float minSq = rangeSq;
            for (int i = 0; i < EnemyTransforms.Length; i++)
            {
                if (visited.Contains(i)) continue;
                float d = math.distancesq(from, EnemyTransforms[i].Position);
                if (d < minSq) { minSq = d; found = i; }
            }
            return found;
        }
    }
}
