/*
 * Runs in the input group right after PlayerInputSystem and copies the magnitude of the move input
 * into every player's normalized animation speed. It updates only when a PlayerInputData entity
 * and a PlayerTag entity both exist.
 */
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Systems.Player;
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Systems.Animation
{
    [BurstCompile]
    [UpdateInGroup(typeof(ECSInputSystemGroup))]
    [UpdateAfter(typeof(PlayerInputSystem))]
    public partial struct PlayerAnimationStateSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<PlayerInputData>();
            state.RequireForUpdate<PlayerTag>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var input = SystemAPI.GetSingleton<PlayerInputData>();
            // Clamps the move vector's length to 0..1, so a length of 0.5 stays 0.5 and a diagonal
            // of length about 1.41 becomes 1.
            var speed01 = math.saturate(math.length(input.Move));

            foreach (var anim in
                SystemAPI.Query<RefRW<AnimationStateData>>()
                    .WithAll<PlayerTag>())
            {
                anim.ValueRW.Speed01 = speed01;
            }
        }
    }
}
