/*
 * Turns trigger overlaps between enemy projectiles and the player's hitbox into queued damage once
 * the physics simulation has stepped. OnUpdate refreshes the lookups, finds the single player
 * entity and an end-of-simulation command buffer, then schedules a trigger-events job over the
 * simulation's trigger pairs. For each pair made of an enemy projectile and a player hitbox, the
 * job appends the projectile's damage to the player entity's PendingDamage buffer, clears that
 * damage and queues the projectile's destruction. The system only updates while a player, a player
 * hitbox, the physics simulation and the command buffer singleton all exist.
 */
using Unity.Entities;
using Unity.Burst;
using Unity.Collections;
using Unity.Physics;
using Unity.Physics.Systems;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Health;

namespace TorneMex.ECS.Systems.Projectile
{
    [BurstCompile]
    [UpdateInGroup(typeof(PhysicsSystemGroup))]
    [UpdateAfter(typeof(PhysicsSimulationGroup))]
    public partial struct ProjectileHitSystem : ISystem
    {
        private BufferLookup<PendingDamage> _pendingDamageLookup;
        private ComponentLookup<EnemyProjectileTag> _enemyProjectileTagLookup;
        private ComponentLookup<PlayerHitboxTag> _playerHitboxTagLookup;
        private ComponentLookup<ProjectileDamageData> _projectileDamageLookup;

        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<PlayerTag>();
            state.RequireForUpdate<SimulationSingleton>();
            state.RequireForUpdate<PlayerHitboxTag>();
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();

            // Read-write, because the job appends to the player's damage buffer.
            _pendingDamageLookup       = state.GetBufferLookup<PendingDamage>(false);
            _enemyProjectileTagLookup  = state.GetComponentLookup<EnemyProjectileTag>(true);
            _playerHitboxTagLookup     = state.GetComponentLookup<PlayerHitboxTag>(true);
            // Also read-write: the job zeroes a projectile's damage after it is spent.
            _projectileDamageLookup    = state.GetComponentLookup<ProjectileDamageData>(false);
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Lookups must be refreshed every update before they go into the job, or they carry
            // stale type data and fail safety checks.
            _pendingDamageLookup.Update(ref state);
            _enemyProjectileTagLookup.Update(ref state);
            _playerHitboxTagLookup.Update(ref state);
            _projectileDamageLookup.Update(ref state);

            var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
            var ecb          = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged);
            // The damage goes to the entity with PlayerTag, not to the hitbox entity that was
            // touched.
            var playerEntity = SystemAPI.GetSingletonEntity<PlayerTag>();

            var job = new ProjectileHitJob
            {
                EnemyProjectileTagLookup  = _enemyProjectileTagLookup,
                PlayerHitboxTagLookup     = _playerHitboxTagLookup,
                ProjectileDamageLookup    = _projectileDamageLookup,
                PendingDamageLookup       = _pendingDamageLookup,
                PlayerEntity              = playerEntity,
                Ecb                       = ecb,
            };

            state.Dependency = job.Schedule(
                SystemAPI.GetSingleton<SimulationSingleton>(),
                state.Dependency);
        }
    }

    [BurstCompile]
    internal struct ProjectileHitJob : ITriggerEventsJob
    {
        [ReadOnly] public ComponentLookup<EnemyProjectileTag> EnemyProjectileTagLookup;
        [ReadOnly] public ComponentLookup<PlayerHitboxTag>    PlayerHitboxTagLookup;
        public ComponentLookup<ProjectileDamageData> ProjectileDamageLookup;

        public BufferLookup<PendingDamage> PendingDamageLookup;

        public Entity PlayerEntity;
        public EntityCommandBuffer Ecb;

        public void Execute(TriggerEvent triggerEvent)
        {
            var a = triggerEvent.EntityA;
            var b = triggerEvent.EntityB;

            // A pair is used only when one side is an enemy projectile and the other a player
            // hitbox; any other pair yields Entity.Null and is ignored.
            var projectileEntity = ResolveProjectile(a, b);
            if (projectileEntity == Entity.Null)
                return;

            // If the player has no PendingDamage buffer, no damage is recorded, but the projectile
            // is still spent and destroyed below.
            if (PendingDamageLookup.HasBuffer(PlayerEntity))
            {
                var buffer = PendingDamageLookup[PlayerEntity];
                buffer.Add(new PendingDamage { Amount = ProjectileDamageLookup[projectileEntity].Amount });
            }

            // Destruction is deferred to end of simulation, so the damage is spent here: further
            // trigger pairs of this projectile before then (more hitboxes, more physics steps) add none.
            ProjectileDamageLookup[projectileEntity] = default;
            Ecb.DestroyEntity(projectileEntity);
        }

        private Entity ResolveProjectile(Entity a, Entity b)
        {
            // The physics engine does not fix which body is A and which is B, so both orders are
            // tested.
            if (EnemyProjectileTagLookup.HasComponent(a) && PlayerHitboxTagLookup.HasComponent(b))
                return a;
            if (EnemyProjectileTagLookup.HasComponent(b) && PlayerHitboxTagLookup.HasComponent(a))
                return b;
            return Entity.Null;
        }
    }
}
