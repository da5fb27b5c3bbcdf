/*
 * For every entity whose SlowedTag is enabled and whose DeadTag is disabled, this job copies the
 * slow's speed multiplier onto its movement speed data.
 */
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Status;
using Unity.Burst;
using Unity.Entities;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [BurstCompile]
    [WithAll(typeof(SlowedTag))]
    [WithDisabled(typeof(DeadTag))]
    partial struct SlowApplyJob : IJobEntity
    {
        void Execute(in SlowState slow, ref MoveSpeedData moveSpeed)
        {
            moveSpeed.Multiplier = slow.SpeedMultiplier;
        }
    }
}
