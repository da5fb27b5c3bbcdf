/*
 * Moves each living knocked-back entity along its stored horizontal push direction at its push
 * speed every frame, in a parallel job scheduled after the status tick and burn systems.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Jobs;
using Unity.Transforms;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Components.Health;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(StatusTickSystem))]
    [UpdateAfter(typeof(BurnSystem))]
    [BurstCompile]
    public partial struct KnockbackSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // Skips OnUpdate entirely while no entity carries KnockbackedTag.
            state.RequireForUpdate<KnockbackedTag>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            float dt = state.WorldUnmanaged.Time.DeltaTime;

            state.Dependency = new KnockbackJob { DeltaTime = dt }.ScheduleParallel(state.Dependency);
        }
    }

    [BurstCompile]
    [WithAll(typeof(KnockbackedTag))]
    [WithDisabled(typeof(DeadTag))]
    internal partial struct KnockbackJob : IJobEntity
    {
        public float DeltaTime;

        void Execute(
            ref LocalTransform transform,
            in KnockbackState push)
        {
            // Displacement is Direction times Speed times frame time, e.g. direction (0.6,0,0.8)
            // at speed 5 over 0.02 s moves 0.06 on x and 0.08 on z.
            transform.Position += push.Direction *
                                  (push.Speed * DeltaTime);
        }
    }
}
