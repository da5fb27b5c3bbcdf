using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using TorneMex.ECS.Components.Player;

namespace TorneMex.ECS.Systems.Player
{
    /// <summary>
    /// Writes the player's current world position into PlayerPositionData singleton each frame.
    /// RunsAfter PlayerMovementSystem so the position is up-to-date.
    /// All subsequent systems (AI, projectile spawn, etc.) read this singleton
    /// and never need to do their own query for player position.
    /// </summary>
    [UpdateInGroup(typeof(ECSInputSystemGroup))]
    [UpdateAfter(typeof(PlayerMovementSystem))]
    [BurstCompile]
    public partial struct PlayerPositionPublishSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<PlayerTag>();
            state.RequireForUpdate<PlayerPositionData>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // RequireForUpdate only ensures at least one PlayerTag exists; with two players
            // TryGetSingletonEntity fails and publishing is skipped that frame.
            if (!SystemAPI.TryGetSingletonEntity<PlayerTag>(out var playerEntity))
                return;

            var pos = SystemAPI.GetComponent<LocalTransform>(playerEntity)
                           .Position;

            // Consumers read the position from this singleton, so it must be written after
            // movement within the same group to avoid a one-frame lag.
            SystemAPI.SetSingleton(new PlayerPositionData { Value = pos });
        }
    }
}
