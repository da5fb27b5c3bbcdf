/*
 * Applies queued damage to living entities each update: it sums every PendingDamage entry, empties
 * the buffer, lowers HealthData.Current without going below zero, enables DeadTag at zero, and
 * reports hits on enemies through a parallel queue.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Health
{
    [BurstCompile]
    [WithDisabled(typeof(DeadTag))]
    internal partial struct DamageBufferDrainJob : IJobEntity
    {
        [ReadOnly] public ComponentLookup<EnemyTag> EnemyLookup;
        public NativeQueue<DamageNumberEvent>.ParallelWriter DamageNumbers;

        void Execute(
            Entity          entity,
            ref HealthData  health,
            ref DynamicBuffer<PendingDamage> buffer,
            EnabledRefRW<DeadTag> deadTag,
            in  LocalTransform transform)
        {
            if (buffer.IsEmpty) return;

            float total = 0f;
            for (int i = 0; i < buffer.Length; i++) total += buffer[i].Amount;

            buffer.Clear();
            // Example: Current 10 with entries 4 and 8 gives a total of 12, Current 0, DeadTag
            // enabled, and an event carrying the unclamped 12.
            health.Current = math.max(0f, health.Current - total);

            if (health.Current <= 0f)
                deadTag.ValueRW = true;

            if (total > 0f && EnemyLookup.HasComponent(entity))
                DamageNumbers.Enqueue(new DamageNumberEvent { Position = transform.Position, Amount = total });
        }
    }
}
