/*
 * Moves each enemy that is not dead and not knocked back toward a player position, staying in the
 * horizontal plane. The scheduling code supplies PlayerPosition and DeltaTime. Execute acts only
 * on enemies in the Chase state, optionally blends in a weighted separation force, then advances
 * and turns the enemy.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Status;
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    [BurstCompile]
    [WithAll(typeof(EnemyTag))]
    [WithDisabled(typeof(DeadTag))]
    [WithDisabled(typeof(KnockbackedTag))]
    internal partial struct EnemyMoveJob : IJobEntity
    {
        public float3 PlayerPosition;
        public float  DeltaTime;

        private void Execute(
            ref LocalTransform transform,
            in MoveSpeedData   moveSpeed,
            in EnemyAIStateData aiState,
            in SeparationConfig separation,
            in SeparationForce  separationForce)
        {
            if (aiState.Value != EnemyAIState.Chase) return;

            // Y is zeroed so movement stays in XZ; an enemy exactly on the player gets a zero
            // direction from normalizesafe and does not move.
            float3 toPlayer = math.normalizesafe(
                new float3(
                    PlayerPosition.x - transform.Position.x,
                    0f,
                    PlayerPosition.z - transform.Position.z),
                float3.zero);

            // The blend is renormalized to unit length, e.g. toPlayer (1,0,0) plus force (0,0,1)
            // at weight 1 gives about (0.707,0,0.707).
            float3 moveDir = separation.IsActive
                ? math.normalizesafe(toPlayer + separationForce.Value * separation.Weight)
                : toPlayer;

            transform.Position += moveDir * (moveSpeed.EffectiveSpeed * DeltaTime);

            // Near-zero directions skip rotation, so the enemy keeps its last facing.
            if (math.lengthsq(moveDir) > 0.001f)
                transform.Rotation = quaternion.LookRotationSafe(moveDir, math.up());
        }
    }
}
