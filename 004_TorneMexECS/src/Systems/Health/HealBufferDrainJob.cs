/*
 * Sums every queued heal on an entity whose DeadTag is disabled, empties the queue and adds the
 * sum to current health.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using TorneMex.ECS.Components.Health;

namespace TorneMex.ECS.Systems.Health
{
    [BurstCompile]
    [WithDisabled(typeof(DeadTag))]
    internal partial struct HealBufferDrainJob : IJobEntity
    {
        void Execute(ref HealthData health, ref DynamicBuffer<PendingHeal> buffer)
        {
            if (buffer.IsEmpty) return;
            float total = 0f;
            for (int i = 0; i < buffer.Length; i++) total += buffer[i].Amount;
            buffer.Clear();
            // Capped at Max: Current 90, Max 100, heals 5 and 10 give 100.
            health.Current = math.min(health.Max, health.Current + total);
        }
    }
}
