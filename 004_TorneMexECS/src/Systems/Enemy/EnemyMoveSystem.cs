/*
 * Moves enemies using the player's position. Each update reads the player position singleton and
 * the frame delta time, copies both into an EnemyMoveJob and schedules it in parallel across
 * worker threads. Within the enemy group it runs after EnemyStateSystem.
 */
using TorneMex.ECS.Components;
using TorneMex.ECS.Components.Player;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    /// <summary>
    /// Moves all enemies toward the player each frame.
    /// Parallelized via IJobEntity.
    /// </summary>
    [BurstCompile]
    [UpdateInGroup(typeof(EnemySystemGroup))]
    [UpdateAfter(typeof(EnemyStateSystem))]
    public partial struct EnemyMoveSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // Without a player position singleton, GetSingleton in OnUpdate would throw, so the
            // system stays idle until one exists.
            state.RequireForUpdate<PlayerPositionData>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            float3 playerPos = SystemAPI.GetSingleton<PlayerPositionData>().Value;
            float dt         = state.WorldUnmanaged.Time.DeltaTime;

            // The returned handle replaces the dependency so later systems that touch the same
            // components wait for this job.
            state.Dependency = new EnemyMoveJob
            {
                PlayerPosition = playerPos,
                DeltaTime      = dt,
            }.ScheduleParallel(state.Dependency);
        }
    }
}
