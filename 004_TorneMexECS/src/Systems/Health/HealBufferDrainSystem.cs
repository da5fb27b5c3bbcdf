/*
 * Drains pending heals in a parallel job that runs after damage draining in the same group and is
 * chained onto the system's dependency.
 */
using TorneMex.ECS.Components.Health;
using Unity.Burst;
using Unity.Entities;

namespace TorneMex.ECS.Systems.Health
{
    [UpdateInGroup(typeof(DamageBufferDrainSystemGroup))]
    [UpdateAfter(typeof(DamageBufferDrainSystem))]
    [BurstCompile]
    public partial struct HealBufferDrainSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            state.Dependency = new HealBufferDrainJob().ScheduleParallel(state.Dependency);
        }
    }
}
