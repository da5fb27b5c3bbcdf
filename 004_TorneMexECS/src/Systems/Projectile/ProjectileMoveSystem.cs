/*
 * Schedules ProjectileMoveJob in parallel each frame within the combat group, ahead of the
 * lifetime system.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Projectile
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [BurstCompile]
    public partial struct ProjectileMoveSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Chaining onto state.Dependency makes later systems wait for this job.
            state.Dependency = new ProjectileMoveJob
            {
                DeltaTime = state.WorldUnmanaged.Time.DeltaTime
            }.ScheduleParallel(state.Dependency);
        }
    }
}
