/*
 * Sums, for each enemy whose DeadTag is disabled, a push away from nearby entries in a read-only
 * spatial hash keyed by XZ cell, and writes it to SeparationForce. Only the 3x3 block of cells
 * around the enemy's own cell is searched.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;

namespace TorneMex.ECS.Systems.Enemy
{
    [BurstCompile]
    [WithAll(typeof(EnemyTag))]
    [WithDisabled(typeof(DeadTag))]
    internal partial struct ComputeSeparationJob : IJobEntity
    {
        [ReadOnly] public NativeParallelMultiHashMap<int, SeparationHashEntry> Map;
        public float InvCellSize;

        private void Execute(in LocalTransform transform, in SeparationConfig cfg, ref SeparationForce force)
        {
            // An inactive config still overwrites the force with zero, so a push from an earlier
            // frame doesn't linger.
            if (!cfg.IsActive) { force.Value = float3.zero; return; }

            var pos = transform.Position;
            float radiusSq = cfg.Radius * cfg.Radius;
            float invRadius = 1f / cfg.Radius;
            var me = SpatialHashKeyXZ.CellOf(pos, InvCellSize);
            var sum = float3.zero;

            for (int by = -1; by <= 1; by++)
            for (int bx = -1; bx <= 1; bx++)
            {
                int k = SpatialHashKeyXZ.Key(new int2(me.x + bx, me.y + by));
                if (!Map.TryGetFirstValue(k, out var other, out var it)) continue;
                do
                {
                    var delta = new float3(pos.x - other.Position.x, 0f, pos.z - other.Position.z);
                    float distSq = math.lengthsq(delta);
                    // Entries under 1e-6 apart are dropped, which skips the enemy's own entry and
                    // avoids dividing by zero. Continue in a do-while still runs the
                    // TryGetNextValue test.
                    if (distSq > radiusSq || distSq < 1e-6f) continue;
                    float dist = math.sqrt(distSq);
                    float penetration = 1f - dist * invRadius;
                    // The unit direction is scaled by a penetration that falls from 1 at contact
                    // to 0 at the radius. With Radius 2 and a neighbour 1 away, this adds 0.5
                    // pointing away from it.
                    sum += delta * (penetration / dist);
                }
                while (Map.TryGetNextValue(out other, ref it));
            }
            force.Value = sum;
        }
    }
}
