/*
 * Runs each simulation frame after the enemy group and writes each enemy's normalized animation
 * speed from its movement speed. The RequireForUpdate in OnCreate keeps the system from updating
 * until some entity has AnimationStateData.
 */
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Movement;
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;

namespace TorneMex.ECS.Systems.Animation
{
    [BurstCompile]
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [UpdateAfter(typeof(EnemySystemGroup))]
    public partial struct EnemyAnimationStateSystem : ISystem
    {
        const float ReferenceSpeed = 6.0f;

        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<AnimationStateData>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            foreach (var (move, anim) in
                SystemAPI.Query<RefRO<MoveSpeedData>, RefRW<AnimationStateData>>()
                    .WithAll<EnemyTag>())
            {
                // Divides the effective speed by the 6.0 reference and clamps the result to 0..1,
                // so a speed of 3 gives 0.5, 9 gives 1 and a negative speed gives 0.
                anim.ValueRW.Speed01 = math.saturate(move.ValueRO.EffectiveSpeed / ReferenceSpeed);
            }
        }
    }
}
