/*
 * Adds frame time to each living burning entity's timer and, once a full tick interval has built
 * up, appends one PendingDamage of the per-tick amount to that entity's buffer, in a parallel job
 * chained onto the system dependency.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Jobs;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Components.Health;

namespace TorneMex.ECS.Systems.Effects.Status
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(StatusTickSystem))]
    [BurstCompile]
    public partial struct BurnSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            state.Dependency = new BurnDamageJob
            {
                DeltaTime = state.WorldUnmanaged.Time.DeltaTime
            }.ScheduleParallel(state.Dependency);
        }
    }

    [BurstCompile]
    [WithAll(typeof(BurningTag))]
    [WithDisabled(typeof(DeadTag))]
    partial struct BurnDamageJob : IJobEntity
    {
        public float DeltaTime;

        void Execute(ref BurnState burn, ref DynamicBuffer<PendingDamage> damageBuffer)
        {
            burn.TimeSinceLastTick += DeltaTime;

            if (burn.TimeSinceLastTick < burn.TickInterval)
                return;

            // Subtracting rather than zeroing keeps the leftover time, e.g. interval 0.5 and timer
            // 0.6 leave 0.1; only one tick can fire per frame.
            burn.TimeSinceLastTick -= burn.TickInterval;
            damageBuffer.Add(new PendingDamage { Amount = burn.DamagePerTick });
        }
    }
}
