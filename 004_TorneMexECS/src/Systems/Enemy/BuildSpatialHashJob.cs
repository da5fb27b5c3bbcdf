/*
 * Adds the position of every enemy whose DeadTag is disabled to a shared multi-hash map, keyed by
 * the XZ grid cell it falls in, so that enemies in the same cell share one key and can be found
 * together.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    /// <summary>
    /// Populates a NativeParallelMultiHashMap with enemy positions keyed by XZ spatial hash cell id.
    /// </summary>
    [BurstCompile]
    [WithAll(typeof(EnemyTag))]
    [WithDisabled(typeof(DeadTag))]
    internal partial struct BuildSpatialHashJob : IJobEntity
    {
        /// <summary>
        /// A parallel writer cannot grow the map, so the map needs room for every entry before the
        /// job is scheduled.
        /// </summary>
        public NativeParallelMultiHashMap<int, SeparationHashEntry>.ParallelWriter Writer;
        public float InvCellSize;

        private void Execute(in LocalTransform transform)
        {
            int key = SpatialHashKeyXZ.Key(SpatialHashKeyXZ.CellOf(transform.Position, InvCellSize));
            Writer.Add(key, new SeparationHashEntry { Position = transform.Position });
        }
    }
}
