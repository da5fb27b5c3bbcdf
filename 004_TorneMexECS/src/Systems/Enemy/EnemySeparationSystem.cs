/*
 * Schedules a parallel job that computes enemy separation from the spatial hash map built earlier
 * in the same group. It runs only when the grid singleton and enemies exist and the map is
 * allocated. It waits on the map's build handle before reading and then hands back its own handle
 * as a reader.
 */
using TorneMex.ECS.Components.Enemy;
using Unity.Entities;
using Unity.Jobs;

namespace TorneMex.ECS.Systems.Enemy
{
    [UpdateInGroup(typeof(EnemySystemGroup))]
    [UpdateAfter(typeof(EnemySpatialHashBuildSystem))]
    [UpdateBefore(typeof(EnemyStateSystem))]
    public partial struct EnemySeparationSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<SeparationGridSingleton>();
            state.RequireForUpdate<EnemyTag>();
        }

        public void OnUpdate(ref SystemState state)
        {
            var hashBuild = state.World.GetExistingSystemManaged<EnemySpatialHashBuildSystem>();
            // Returns without scheduling when the build system is absent or its map is not
            // allocated.
            if (hashBuild == null || !hashBuild.Map.IsCreated)
                return;

            SeparationGridSingleton grid =
                SystemAPI.GetSingleton<SeparationGridSingleton>();

            // Prevents the job from reading the map while the build job may still be writing it.
            state.Dependency = JobHandle.CombineDependencies(
                state.Dependency, hashBuild.MapHandle);

            state.Dependency = new ComputeSeparationJob
            {
                Map         = hashBuild.Map,
                InvCellSize = grid.InvCellSize,
            }.ScheduleParallel(state.Dependency);

            // Registered after scheduling so the handle covers the separation job.
            hashBuild.RegisterMapReader(state.Dependency);
        }
    }
}
