using TorneMex.ECS.Components.Movement;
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
    /// Uses LocalTransform — NOT deprecated Translation.
    /// Burst-compiled. Zero GC.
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

    /// <summary>Burst IJobEntity — safe to run across multiple worker threads.</summary>
    [BurstCompile]
    [WithAll(typeof(PlayerTag))]
    internal partial struct PlayerMoveJob : IJobEntity
    {
        public float2 MoveInput;
        public float DeltaTime;

        void Execute(ref LocalTransform transform, in MoveSpeedData moveSpeed)
        {
            // Y is zeroed so movement stays on the ground plane; normalizesafe returns zero for no
            // input, so the character stops instead of producing NaN.
            var dir    = math.normalizesafe(new float3(MoveInput.x, 0f, MoveInput.y));
            transform.Position += dir * moveSpeed.EffectiveSpeed * DeltaTime;
            // Rotation is only set while moving, so the character keeps its last facing when input
            // is released rather than snapping to a default.
            if (math.lengthsq(dir) > 0.001f)
                transform.Rotation = quaternion.LookRotationSafe(dir, math.up());
        }
    }
}
