/*
 * Owns one persistent multi-hash map of enemy separation entries and rebuilds it first in
 * EnemySystemGroup on each update. It waits on the previous build and on any registered readers,
 * clears the map in a single job, then refills it in parallel. Jobs reading Map should depend on
 * MapHandle and pass their own handle to RegisterMapReader.
 */
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Jobs;
using UnityEngine.Scripting;
using TorneMex.ECS.Components.Enemy;

namespace TorneMex.ECS.Systems.Enemy
{
    [UpdateInGroup(typeof(EnemySystemGroup), OrderFirst = true)]
    public sealed partial class EnemySpatialHashBuildSystem : SystemBase
    {
        private NativeParallelMultiHashMap<int, SeparationHashEntry> _map;
        private JobHandle _mapHandle;

        public NativeParallelMultiHashMap<int, SeparationHashEntry> Map => _map;
        public JobHandle MapHandle => _mapHandle;

        [Preserve]
        protected override void OnCreate()
        {
            // OnUpdate only runs while the grid singleton and at least one EnemyTag entity exist.
            RequireForUpdate<SeparationGridSingleton>();
            RequireForUpdate<EnemyTag>();
        }

        [Preserve]
        protected override void OnDestroy()
        {
            _mapHandle.Complete();
            if (_map.IsCreated) _map.Dispose();
        }

        [Preserve]
        protected override void OnUpdate()
        {
            var grid = SystemAPI.GetSingleton<SeparationGridSingleton>();
            EnsureCapacity(grid.Capacity);

            // Joining _mapHandle makes the clear wait for the last build and for readers
            // registered since, so no job reads the map while it is emptied.
            Dependency = JobHandle.CombineDependencies(Dependency, _mapHandle);

            Dependency = new ClearMapJob { Map = _map }.Schedule(Dependency);

            Dependency = new BuildSpatialHashJob
            {
                Writer = _map.AsParallelWriter(),
                InvCellSize = grid.InvCellSize
            }.ScheduleParallel(Dependency);

            // Readers scheduled later in the frame depend on this handle to see the finished map.
            _mapHandle = Dependency;
        }

        public void RegisterMapReader(JobHandle handle)
        {
            // Handles are combined rather than replaced, so each registered reader is waited on
            // before the next clear or reallocation.
            _mapHandle = JobHandle.CombineDependencies(_mapHandle, handle);
        }

        private void EnsureCapacity(int capacity)
        {
            if (_map.IsCreated && _map.Capacity >= capacity) return;
            // Jobs still using the old map finish before it is disposed and replaced by an empty
            // one of the requested capacity.
            _mapHandle.Complete();
            if (_map.IsCreated) _map.Dispose();
            _map = new NativeParallelMultiHashMap<int, SeparationHashEntry>(capacity, Allocator.Persistent);
        }
    }

    [BurstCompile]
    internal struct ClearMapJob : IJob
    {
        public NativeParallelMultiHashMap<int, SeparationHashEntry> Map;
        public void Execute() { Map.Clear(); }
    }
}
