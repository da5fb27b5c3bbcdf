/*
 * Reads the player's position once per update and passes that single value to EnemyStateJob, which
 * is scheduled in parallel over entities.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Player;
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    [UpdateInGroup(typeof(EnemySystemGroup))]
    [BurstCompile]
    public partial struct EnemyStateSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // The system skips updating until a PlayerPositionData singleton exists, so the
            // GetSingleton call in OnUpdate always finds one.
            state.RequireForUpdate<PlayerPositionData>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            float3 playerPosition = SystemAPI.GetSingleton<PlayerPositionData>().Value;

            // Storing the returned handle in Dependency makes later systems that touch the same
            // data wait for this job.
            state.Dependency = new EnemyStateJob
            {
                PlayerPosition = playerPosition
            }.ScheduleParallel(state.Dependency);
        }
    }
}
