/*
 * Ages every persistent area zone each frame, periodically spawns a one-shot area delivery request
 * that carries the zone's origin, config and damage multiplier, and removes zones whose lifetime
 * has run out. Request creation and zone destruction go through the end-of-simulation command
 * buffer, so they only take effect later in the frame. The ended zone is recorded right away in a
 * singleton buffer. The system only updates when zones, the command buffer singleton and that
 * buffer all exist.
 */
using TorneMex.ECS.Components.Delivery;
using Unity.Burst;
using Unity.Entities;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [BurstCompile]
    public partial struct PersistentAoeDeliverySystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<PersistentAoeDelivery>();
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
            state.RequireForUpdate<PendingPersistentAoeEnded>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            float dt = state.WorldUnmanaged.Time.DeltaTime;
            EntityCommandBuffer ecb = SystemAPI
                .GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>()
                .CreateCommandBuffer(state.WorldUnmanaged);
            var endedBuffer = SystemAPI.GetSingletonBuffer<PendingPersistentAoeEnded>();

            foreach ((RefRW<PersistentAoeDelivery> delivery, Entity zone) in
                SystemAPI.Query<RefRW<PersistentAoeDelivery>>().WithEntityAccess())
            {
                delivery.ValueRW.RemainingLifetime -= dt;
                delivery.ValueRW.TimeSinceLastTick += dt;

                if (delivery.ValueRW.TimeSinceLastTick >= delivery.ValueRO.TickInterval)
                {
                    // Subtracting the interval instead of zeroing keeps leftover time, so ticks
                    // stay on cadence: with an interval of 0.5 and 0.6 accumulated, 0.1 carries
                    // over. At most one tick fires per frame, even if dt spans several intervals.
                    delivery.ValueRW.TimeSinceLastTick -= delivery.ValueRO.TickInterval;

                    Entity requestEntity = ecb.CreateEntity();
                    ecb.AddComponent(requestEntity, new AoeDeliveryRequest
                    {
                        Origin = delivery.ValueRO.Origin,
                        Config = delivery.ValueRO.Config,
                        DamageMultiplier = delivery.ValueRO.DamageMultiplier,
                    });
                }

                // The tick check runs first, so a zone can still fire once in the frame it
                // expires.
                if (delivery.ValueRO.RemainingLifetime <= 0f)
                {
                    // The entry is added now, but the zone itself stays alive until the command
                    // buffer plays back.
                    endedBuffer.Add(new PendingPersistentAoeEnded { Zone = zone });
                    ecb.DestroyEntity(zone);
                }
            }
        }
    }
}
