/*
 * Each update, this system sends every player entity's current health, maximum health and alive
 * state to the managed event bus. It runs last in the damage buffer drain group, so it reads
 * health after the other systems in that group have run.
 */
using TorneMex.ECS.Components.Constants;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Systems.EventBus;
using Unity.Burst;
using Unity.Entities;

namespace TorneMex.ECS.Systems.Player
{
    [UpdateInGroup(typeof(DamageBufferDrainSystemGroup), OrderLast = true)]
    [BurstCompile]
    public partial struct PlayerHealthPublishSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var eventBus = SystemAPI.ManagedAPI.GetSingleton<EventBusComponent>().EventBus;
            // Both lookups are read-only (the `true` argument), so this system never writes health
            // or dead state.
            var healthLookup = SystemAPI.GetComponentLookup<HealthData>(true);
            var deadLookup = SystemAPI.GetComponentLookup<DeadTag>(true);

            foreach (var (_, entity) in
                     SystemAPI.Query<RefRO<PlayerTag>>()
                         .WithEntityAccess()
                         .WithOptions(EntityQueryOptions.FilterWriteGroup))
            {
                // A player without HealthData is skipped, and no event is sent for it.
                if (!healthLookup.TryGetComponent(entity, out var healthData))
                    continue;

                // An event is sent every update, even when health has not changed. IsAlive is the
                // opposite of whether DeadTag is enabled.
                eventBus.Fire(new PlayerHealthChangedEvent
                {
                    CurrentHealth = healthData.Current,
                    MaxHealth = healthData.Max,
                    IsAlive = !deadLookup.IsComponentEnabled(entity)
                });
            }
        }
    }
}
