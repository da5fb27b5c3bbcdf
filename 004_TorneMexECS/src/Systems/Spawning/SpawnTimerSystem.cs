/*
 * Advances the spawn timer singleton's ElapsedTime by each frame's delta time while that singleton
 * exists; the spawn accumulation system is ordered after this one and reads the updated value.
 */
using Unity.Entities;
using Unity.Burst;
using TorneMex.ECS.Components.Spawning;

namespace TorneMex.ECS.Systems.Spawning
{
    /// <summary>Accumulates elapsed game time each frame. All other spawn systems read ElapsedTime.</summary>
    [BurstCompile]
    [UpdateInGroup(typeof(CombatSystemGroup))]
    public partial struct SpawnTimerSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<SpawnTimerData>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            ref var timer    = ref SystemAPI.GetSingletonRW<SpawnTimerData>().ValueRW;
            // The total is never reset here.
            timer.ElapsedTime += state.WorldUnmanaged.Time.DeltaTime;
        }
    }
}
