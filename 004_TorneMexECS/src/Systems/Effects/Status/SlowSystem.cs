/*
 * Each frame, after the status tick system in the combat group, schedules a parallel job and
 * chains its handle onto the system dependency.
 */
using TorneMex.ECS.Components;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Shared;
using TorneMex.ECS.Components.Status;
using Unity.Burst;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(StatusTickSystem))]
    [BurstCompile]
    public partial struct SlowSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Storing the returned handle lets later systems wait for this job to finish.
            state.Dependency = new SlowApplyJob().ScheduleParallel(state.Dependency);
        }
    }
}
