using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Status;
using Unity.Burst;
using Unity.Entities;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(StatusTickSystem))]
    [UpdateAfter(typeof(DotApplySystem))]
    [BurstCompile]
    public partial struct KnockbackSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            float dt = SystemAPI.Time.DeltaTime;

            new KnockbackJob { DeltaTime = dt }
                .ScheduleParallel();
        }
    }

    [BurstCompile]
    [WithAll(typeof(KnockbackedTag))]
    [WithDisabled(typeof(DeadTag))]
    internal partial struct KnockbackJob : IJobEntity
    {
        /// <summary>
        /// Read once on the main thread, so every entity in a frame uses the same step.
        /// </summary>
        public float DeltaTime;

        /// <summary>
        /// Units with KnockbackedTag and DeadTag disabled are pushed; dead units stay put.
        /// </summary>
        void Execute(
            ref LocalTransform transform,
            in KnockbackState push)
        {
            // Position moves by Direction times Speed times DeltaTime, so a direction of length
            // one moves Speed units per second; a longer direction pushes further.
            transform.Position += push.Direction *
                                  (push.Speed * DeltaTime);
        }
    }
}
