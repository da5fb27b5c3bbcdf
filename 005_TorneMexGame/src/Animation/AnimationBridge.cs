/*
 * Each LateUpdate copies position, rotation, animation speed and a status-based tint from ECS
 * entities onto the companion GameObjects registered for them. Entities are added through
 * RegisterEnemy or RegisterPlayer. An entity that no longer exists is dropped from the map, and an
 * enemy's companion is handed back to the injected factory under its enemy id. Tint lookup and
 * release use the objects passed to Construct.
 */
using System.Collections.Generic;
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Status;
using TorneMex.Game.Data;
using TorneMex.Game.Enemies.Data;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;
using VContainer;

namespace TorneMex.Game.Animation
{
    public sealed class AnimationBridge : MonoBehaviour
    {
        private EntityManager _em;
        private bool _emReady;
        /// <summary>
        /// Holds entities found missing during the loop; removal waits until after the foreach
        /// because a Dictionary cannot be modified while it is being enumerated.
        /// </summary>
        private readonly List<Entity> _deadScratch = new(32);
        /// <summary>
        /// Keyed by entity, so registering the same entity again replaces its entry.
        /// </summary>
        private readonly Dictionary<Entity, Entry> _map = new(256);
        private IAnimationCompanionFactory _pool;
        private StatusTintConfigSO _tintConfig;

        /// <summary>
        /// Base multiplier for high-variant enemies when no status applies, darkening the prefab
        /// colour.
        /// </summary>
        private static readonly Color HighVariantTint = new Color(0.25f, 0.25f, 0.25f, 1f);

        private void Start()
        {
            _em = World.DefaultGameObjectInjectionWorld.EntityManager;
            _emReady = true;
        }

        private void LateUpdate()
        {
            // Until Start has fetched the EntityManager, nothing is synced or cleaned up.
            if (!_emReady)
            {
                return;
            }

            foreach (KeyValuePair<Entity, Entry> pair in _map)
            {
                Entity entity = pair.Key;
                Entry entry = pair.Value;

                if (!_em.Exists(entity))
                {
                    _deadScratch.Add(entity);
                    continue;
                }

                // Each registered entity is expected to carry both LocalToWorld and
                // AnimationStateData, because GetComponentData requires the component to be
                // present.
                LocalToWorld ltw = _em.GetComponentData<LocalToWorld>(entity);
                AnimationStateData state = _em.GetComponentData<AnimationStateData>(entity);
                entry.Companion.Transform.SetPositionAndRotation(ltw.Position, ltw.Rotation);
                entry.Companion.SetSpeed01(state.Speed01);
                entry.Companion.ApplyTint(ResolveTint(entity, entry.IsHighVariant));
            }

            for (int i = 0; i < _deadScratch.Count; i++)
            {
                Entity entity = _deadScratch[i];
                Entry entry = _map[entity];
                _map.Remove(entity);
                // Player entries have no pool key, so they are only dropped from the map and never
                // released.
                if (entry.PoolKey != null)
                {
                    _pool.Release(entry.PoolKey, entry.Companion);
                }
            }

            _deadScratch.Clear();
        }

        private void OnDestroy()
        {
            _map.Clear();
        }

        [Inject]
        public void Construct(IAnimationCompanionFactory pool, StatusTintConfigSO tintConfig)
        {
            _pool = pool;
            _tintConfig = tintConfig;
        }

        /// <summary>
        /// Returns the tint of the first enabled status in the listed order; for example, an entity
        /// that is both Oiled and Slowed gets the Oiled colour.
        /// </summary>
        private Color ResolveTint(Entity entity, bool isHighVariant)
        {
            // Priority: Burned > Electrified > Oiled > Slowed > base (high-variant grey or neutral white).
            if (IsStatusEnabled<BurningTag>(entity)) return _tintConfig.Burned;
            if (IsStatusEnabled<ElectrifiedTag>(entity)) return _tintConfig.Electrified;
            if (IsStatusEnabled<OiledTag>(entity)) return _tintConfig.Oiled;
            if (IsStatusEnabled<SlowedTag>(entity)) return _tintConfig.Slowed;
            return isHighVariant ? HighVariantTint : _tintConfig.Base;
        }

        private bool IsStatusEnabled<T>(Entity entity)
            where T : unmanaged, IComponentData, IEnableableComponent
        {
            // HasComponent is checked first so that an entity without the tag returns false
            // instead of reaching IsComponentEnabled.
            return _em.HasComponent<T>(entity) && _em.IsComponentEnabled<T>(entity);
        }

        /// <summary>
        /// The enemy id also serves as the pool key handed back to the factory when the entity
        /// disappears.
        /// </summary>
        public void RegisterEnemy(Entity entity, AnimationCompanion companion, string enemyId, bool isHighVariant = false)
        {
            _map[entity] = new Entry(companion, enemyId, isHighVariant);
        }

        public void RegisterPlayer(Entity entity, AnimationCompanion companion)
        {
            _map[entity] = new Entry(companion, poolKey: null, isHighVariant: false);
        }

        private readonly struct Entry
        {
            public readonly AnimationCompanion Companion;
            public readonly string PoolKey;
            public readonly bool IsHighVariant;

            public Entry(AnimationCompanion companion, string poolKey, bool isHighVariant)
            {
                Companion = companion;
                PoolKey = poolKey;
                IsHighVariant = isHighVariant;
            }
        }
    }
}
