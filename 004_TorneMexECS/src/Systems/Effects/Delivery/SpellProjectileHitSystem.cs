using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using TorneMex.ECS.Components;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Shared;
using TorneMex.ECS.Systems.Projectile;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    /// <summary>
    /// Hit detection for spell projectiles flying through world space. Each
    /// frame snapshots the living enemies and hands them to
    /// <see cref="SpellProjectileHitJob"/>, which tests the spell projectiles
    /// against them in parallel.
    /// </summary>
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(ProjectileMoveSystem))]
    [BurstCompile]
    public partial struct SpellProjectileHitSystem : ISystem
    {
        private EntityQuery _enemyQuery;
        private EntityQuery _projectileQuery;

        public void OnCreate(ref SystemState state)
        {
            // Enemies whose DeadTag is enabled are left out, so projectiles never hit enemies
            // already marked dead.
            _enemyQuery = SystemAPI.QueryBuilder()
                .WithAll<EnemyTag, LocalTransform, EntityTypeData>()
                .WithDisabled<DeadTag>()
                .Build();

            _projectileQuery = SystemAPI.QueryBuilder()
                .WithAll<SpellProjectileTag>()
                .Build();

            // The system only runs while at least one spell projectile exists.
            state.RequireForUpdate<SpellProjectileTag>();
            // The hit job records its structural changes through the
            // end-of-simulation command buffer.
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();

            // The shared hit sound stream is set up once when the system is created and released
            // in OnDestroy.
            SpellHitAudioStream.Ensure();
        }

        public void OnDestroy(ref SystemState state)
        {
            SpellHitAudioStream.Dispose();
        }

        public void OnUpdate(ref SystemState state)
        {
            // With no enemies there is nothing to hit, so the command buffer and TempJob arrays
            // are never allocated on such frames.
            if (_projectileQuery.IsEmpty || _enemyQuery.IsEmpty)
            {
                return;
            }

            EntityCommandBuffer ecb = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>()
                .CreateCommandBuffer(state.WorldUnmanaged);

            // Snapshot the living enemies so the job can read them on any
            // worker thread.
            NativeArray<Entity> enemies = _enemyQuery.ToEntityArray(Unity.Collections.Allocator.TempJob);
            // The three arrays come from one query in the same frame, so index i in each refers to
            // the same enemy.
            NativeArray<LocalTransform> enemyTransforms =
                _enemyQuery.ToComponentDataArray<LocalTransform>(Unity.Collections.Allocator.TempJob);
            NativeArray<EntityTypeData> enemyTypes =
                _enemyQuery.ToComponentDataArray<EntityTypeData>(Unity.Collections.Allocator.TempJob);

            // The job is chained on state.Dependency so it runs after the movement jobs that wrote
            // projectile positions this frame.
            state.Dependency = new SpellProjectileHitJob
            {
                Enemies = enemies,
                EnemyTransforms = enemyTransforms,
                EnemyTypes = enemyTypes,
                Ecb = ecb.AsParallelWriter(),
                HitEvents = SpellHitAudioStream.Writer(),
            }.ScheduleParallel(state.Dependency);

            // Dispose after the parallel job completes, since the worker
            // threads still read from these arrays.
            enemies.Dispose(state.Dependency);
            // Each array needs its own deferred Dispose; TempJob memory left undisposed is
            // reported as a leak.
            enemyTransforms.Dispose(state.Dependency);
            enemyTypes.Dispose(state.Dependency);
        }
    }
}
