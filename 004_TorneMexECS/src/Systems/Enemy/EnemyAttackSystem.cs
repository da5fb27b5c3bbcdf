/*
 * Once per frame, schedules MeleeAttackJob in parallel, passing it the frame's delta time, the
 * lone player entity and a parallel writer onto a command buffer whose recorded changes are
 * applied later, at end-of-simulation playback.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Player;

namespace TorneMex.ECS.Systems.Enemy
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [BurstCompile]
    public partial struct EnemyAttackSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // Both requirements keep OnUpdate from running until a player and the
            // end-of-simulation buffer system exist, so the singleton lookups there do not fail.
            state.RequireForUpdate<PlayerTag>();
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
            Entity playerEntity = SystemAPI.GetSingletonEntity<PlayerTag>();
            float dt = state.WorldUnmanaged.Time.DeltaTime;
            var ecb = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged);

            state.Dependency = new MeleeAttackJob
            {
                DeltaTime    = dt,
                PlayerEntity = playerEntity,
                Ecb          = ecb.AsParallelWriter(),
            }.ScheduleParallel(state.Dependency);
        }
    }
}
