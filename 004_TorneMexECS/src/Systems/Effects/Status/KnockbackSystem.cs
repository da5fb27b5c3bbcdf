using Unity.Burst;
using Unity.Entities;
using Unity.Jobs;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Enemy.Movement;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [BurstCompile]
    public partial struct KnockbackSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // This skips the update entirely on frames when no entity matches the KnockbackedTag
            // query, so no empty job is scheduled.
            state.RequireForUpdate<KnockbackedTag>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // The frame time is read once on the main thread and passed into the job, because the
            // job itself cannot read the world's time.
            float dt = state.WorldUnmanaged.Time.DeltaTime;

            state.Dependency = new KnockbackJob { DeltaTime = dt }.ScheduleParallel(state.Dependency);
        }
    }
}
