/*
 * Counts down each living enemy's attack cooldown only while its AI state is Attack. When the
 * cooldown runs out, the job resets it and appends contact damage to the player's PendingDamage
 * buffer through a parallel command buffer.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;


namespace TorneMex.ECS.Systems.Enemy
{
    [WithAll(typeof(EnemyTag))]
    [WithDisabled(typeof(DeadTag))]
    [BurstCompile]
    internal partial struct MeleeAttackJob : IJobEntity
    {
        public float DeltaTime;
        public Entity PlayerEntity;
        public EntityCommandBuffer.ParallelWriter Ecb;

        private void Execute(
            [ChunkIndexInQuery] int sortKey,
            in EnemyStatsData stats,
            in EnemyAIStateData aiState,
            ref EnemyAttackCooldown cooldown)
        {
            if (aiState.Value != EnemyAIState.Attack) return;
            cooldown.Remaining -= DeltaTime;
            // Firing happens at zero or below, so 0.1 left with DeltaTime 0.15 fires this frame.
            // Leaving Attack freezes the countdown.
            if (cooldown.Remaining > 0f) return;
            cooldown.Remaining = stats.AttackCooldown;
            // The chunk index serves as the sort key, which keeps playback order deterministic
            // across parallel threads.
            Ecb.AppendToBuffer(sortKey, PlayerEntity, new PendingDamage { Amount = stats.ContactDamage });
        }
    }
}
