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
            var job = new SlowApplyJob();

            // Chained to earlier jobs so slow values come after the status tick.
            state.Dependency = job.ScheduleParallel(state.Dependency);
        }
    }

    [BurstCompile]
    [WithDisabled(typeof(DeadTag))]
    public partial struct SlowApplyJob : IJobEntity
    {
        /// <summary>
        /// Units with DeadTag disabled only; dead units keep their last value.
        /// </summary>
        void Execute(
            ref SlowState slow,
            in SpeedModifier baseSpeed)
        {
            // Overwritten each frame from the base value, so slows never stack across frames; a
            // multiplier of 0.5 on 4 gives 2.
            slow.AppliedSpeedModifier =
                baseSpeed.Value * slow.Multiplier;
        }
    }
}
