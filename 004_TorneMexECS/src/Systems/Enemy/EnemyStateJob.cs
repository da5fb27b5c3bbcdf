/*
 * Sets every enemy's AI state on each run: Attack when the shared player position lies within the
 * enemy's own attack range, otherwise Chase.
 */
using TorneMex.ECS.Components.Enemy;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    /// <summary>Transitions enemies between Chase / Attack based on player distance.</summary>
    [BurstCompile]
    [WithAll(typeof(EnemyTag))]
    internal partial struct EnemyStateJob : IJobEntity
    {
        public float3 PlayerPosition;

        private void Execute(
            ref EnemyAIStateData aiState,
            in EnemyStatsData stats,
            in Unity.Transforms.LocalTransform transform)
        {
            float distSq = math.distancesq(transform.Position, PlayerPosition);
            float atkRange = stats.AttackRange;
            // Comparing squared distances avoids a square root, and the test is inclusive, so with
            // AttackRange 3 a distSq of exactly 9 gives Attack.
            aiState.Value = distSq <= atkRange * atkRange ? EnemyAIState.Attack : EnemyAIState.Chase;
        }
    }
}
