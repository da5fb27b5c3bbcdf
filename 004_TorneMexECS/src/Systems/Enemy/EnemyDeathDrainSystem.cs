/*
 * Queues one death event per dead enemy and removes the enemy. Each update, every entity carrying
 * both EnemyTag and DeadTag has its position and definition id appended to the single
 * PendingEnemyDeathEvent buffer, and its destruction is recorded in the end-of-simulation command
 * buffer. The system runs in the damage drain group, ordered after DamageBufferDrainSystem.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using Unity.Burst;
using Unity.Entities;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    /// <summary>
    /// Reads enemies tagged as dead and queues a death event for each one.
    /// Destroys the entity after queuing.
    /// </summary>
    [BurstCompile]
    [UpdateInGroup(typeof(DamageBufferDrainSystemGroup))]
    [UpdateAfter(typeof(Health.DamageBufferDrainSystem))]
    public partial struct EnemyDeathDrainSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // Skips the update until an entity holds this buffer, because GetSingletonBuffer below
            // throws unless exactly one exists.
            state.RequireForUpdate<PendingEnemyDeathEvent>();
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var deathQueue = SystemAPI.GetSingletonBuffer<PendingEnemyDeathEvent>();
            var ecb        = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>()
                                .CreateCommandBuffer(state.WorldUnmanaged);

            foreach (var (transform, defId, entity) in
                SystemAPI.Query<RefRO<LocalTransform>, RefRO<EnemyDefinitionId>>()
                         .WithAll<EnemyTag, Components.Health.DeadTag>()
                         .WithEntityAccess())
            {
                deathQueue.Add(new PendingEnemyDeathEvent
                {
                    Position  = transform.ValueRO.Position,
                    EnemyId   = defId.ValueRO.Value,
                });

                // Destruction is only recorded here, since a structural change inside the query
                // loop would break iteration. The entity survives until the end-of-simulation
                // buffer plays back.
                ecb.DestroyEntity(entity);
            }
        }
    }
}
