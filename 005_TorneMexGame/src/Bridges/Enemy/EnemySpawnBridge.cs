/*
 * Links game code to enemies in the ECS world. Spawn only appends a request to the singleton's
 * buffer, with every scale defaulting to 1, so no entity exists until something reads that buffer.
 * Each frame, OnTick finds entities whose PendingCompanionAttach is enabled. For each one it gets
 * an animation companion by enemy id, registers it with AnimationBridge, then turns the flag off
 * so the entity is handled once. IsReady stays false until the base Update has found the request
 * singleton.
 */
using TorneMex.ECS.Components.Enemy;
using TorneMex.Game.Animation;
using TorneMex.Game.Enemies.Data;
using TorneMex.Game.Spawning.Data;
using Unity.Collections;
using Unity.Entities;
using UnityEngine;
using VContainer;

namespace TorneMex.Game.Bridges.Enemy
{
    /// <summary>
    /// Queues enemy spawns as EnemySpawnRequest entries for EnemySpawnSystem, and attaches a
    /// companion to every enemy that system spawned.
    /// </summary>
    public sealed class EnemySpawnBridge : SingletonBridge, IEnemySpawner
    {
        /// <summary>
        /// Supplies companions by enemy id; Acquire may return null.
        /// </summary>
        private IAnimationCompanionFactory _companions;
        private AnimationBridge _animationBridge;
        /// <summary>
        /// Built in Start; it counts entities that carry EnemyTag.
        /// </summary>
        private EntityQuery _aliveQuery;
        private EntityQuery _attachQuery;

        protected override ComponentType SingletonComponent => ComponentType.ReadWrite<EnemySpawnRequest>();

        /// <summary>
        /// Spawn reads the singleton's buffer directly, so it needs this to be true.
        /// </summary>
        public bool IsReady => Singleton != Entity.Null;

        [Inject]
        public void Construct(IAnimationCompanionFactory companions, AnimationBridge animationBridge)
        {
            _companions = companions;
            _animationBridge = animationBridge;
        }

        /// <summary>
        /// base.Start must run first because it sets the EntityManager that both queries are built
        /// from.
        /// </summary>
        protected override void Start()
        {
            base.Start();
            _aliveQuery = EntityManager.CreateEntityQuery(ComponentType.ReadOnly<EnemyTag>());
            _attachQuery = EntityManager.CreateEntityQuery(ComponentType.ReadOnly<PendingCompanionAttach>());
        }

        /// <summary>
        /// A missing scaling spawns the enemy with its baked stats (every scale 1).
        /// </summary>
        public void Spawn(EnemyDefinitionSO definition, Vector3 position, ScalingParams? scaling = null)
        {
            ScalingParams scale = scaling ?? new ScalingParams(1f, 1f, 1f);
            // This only queues the request, so GetAliveEnemyCount does not include the new enemy
            // right away.
            EntityManager.GetBuffer<EnemySpawnRequest>(Singleton).Add(new EnemySpawnRequest
            {
                EnemyId = definition.EnemyId,
                Position = position,
                HealthScale = scale.Health,
                SpeedScale = scale.Speed,
                DamageScale = scale.Damage
            });
        }

        public int GetAliveEnemyCount()
        {
            // IsReady implies Start has run, since Unity calls Update only after Start, so
            // _aliveQuery exists whenever it is counted.
            return IsReady ? _aliveQuery.CalculateEntityCount() : 0;
        }

        protected override void OnTick()
        {
            // Takes a snapshot of the matching entities so the loop works on a fixed list. It is
            // disposed after the loop.
            NativeArray<Entity> pending = _attachQuery.ToEntityArray(Allocator.Temp);
            for (int i = 0; i < pending.Length; i++)
            {
                Entity entity = pending[i];
                // Skips entities already handled, whose flag is off.
                if (!EntityManager.IsComponentEnabled<PendingCompanionAttach>(entity)) continue;

                PendingCompanionAttach attach = EntityManager.GetComponentData<PendingCompanionAttach>(entity);
                // Converted once, because both Acquire and RegisterEnemy take the id as a string.
                string enemyId = attach.EnemyId.ToString();
                AnimationCompanion companion = _companions.Acquire(enemyId, attach.Position);
                // Ids with no companion prefab get none; the enemy still runs without one.
                if (companion != null)
                {
                    // Any non-zero IsHighVariant counts as true.
                    _animationBridge.RegisterEnemy(entity, companion, enemyId, attach.IsHighVariant != 0);
                }

                // The flag is turned off even when no companion was found, so each entity is tried
                // only once.
                EntityManager.SetComponentEnabled<PendingCompanionAttach>(entity, false);
            }

            pending.Dispose();
        }
    }
}
