using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Player;

namespace TorneMex.ECS.Systems.Player
{
    /// <summary>
    /// Reads ECSInputBridge input and moves the entity with MoveSpeedData.EffectiveSpeed.
    /// Uses LocalTransform — NOT deprecated Translation.
    /// Burst-compiled. Zero GC.
    /// In ECSInputSystemGroup — reads bridge data before SimulationSystemGroup.
    /// </summary>
    [UpdateInGroup(typeof(ECSInputSystemGroup))]
    [BurstCompile]
    public partial struct PlayerMovementSystem : ISystem
    {
        /// <summary>
        /// Input is copied into the job by value, so the job never touches the managed bridge from
        /// worker threads.
        /// </summary>
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var bridge = ECSInputBridge.Latest;
            var job = new PlayerMoveJob
            {
                MoveInput = bridge.MoveInput,
                DeltaTime = state.WorldUnmanaged.Time.DeltaTime,
            };
            job.ScheduleParallel();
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
