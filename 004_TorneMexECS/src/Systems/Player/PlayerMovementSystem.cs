using TorneMex.ECS.Components.Player;
using Unity.Burst;
using Unity.Burst.Intrinsics;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Player
{
    /// <summary>
    /// Moves the player entity each frame based on the input direction stored in
    /// <see cref="PlayerInputData"/>. Placed in the input group after input.
    /// </summary>
    [BurstCompile]
    [UpdateInGroup(typeof(ECSInputSystemGroup))]
    [UpdateAfter(typeof(PlayerInputSystem))]
    public partial struct PlayerMovementSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // GetSingleton throws unless exactly one PlayerInputData exists, so both requirements
            // gate the update.
            state.RequireForUpdate<PlayerInputData>();
            state.RequireForUpdate<PlayerTag>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Read on the main thread and copied into the job, so the job needs no access to the
            // singleton.
            var input = SystemAPI.GetSingleton<PlayerInputData>();

            state.Dependency = new PlayerMoveJob
            {
                MoveInput = input.Move,
                DeltaTime = state.WorldUnmanaged.Time.DeltaTime
            }.Schedule(state.Dependency);
        }
    }
}
