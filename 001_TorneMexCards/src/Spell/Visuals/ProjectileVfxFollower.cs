using TorneMex.ECS.Components.Health;
using Unity.Entities;
using Unity.Transforms;
using UnityEngine;

namespace TorneMex.Cards.Spell.Visuals
{
    /// <summary>
    ///     Keeps a pooled VFX prefab anchored to an ECS entity's transform. Spawned by
    ///     <see cref="CardVfxPool.SpawnAttached" /> and driven in LateUpdate for zero per-frame
    ///     allocation. Detaches on any terminating condition and releases the prefab via the
    ///     owning pool: entity despawned, <see cref="DeadTag" /> enabled, or MonoBehaviour
    ///     disabled. Holds no injected dependencies — it expects a bound
    ///     <see cref="CardVfxPool" /> via <see cref="Bind" />.
    /// </summary>
    public sealed class ProjectileVfxFollower : MonoBehaviour
    {
        private bool _active;
        private EntityManager _em;
        private Entity _entity;
        private GameObject _instance;
        private Vector3 _offset;
        private GameObject _prefab;
        private CardVfxPool _vfxPool;

        /// <summary>
        /// Runs in LateUpdate so the entity transform read reflects this frame's simulation.
        /// </summary>
        private void LateUpdate()
        {
            if (!_active)
            {
                return;
            }

            // Despawned entities are checked first; HasComponent on a non-existent entity would
            // throw.
            if (!_em.Exists(_entity))
            {
                ReleaseAndClear();
                return;
            }

            // DeadTag is enableable: its mere presence is not enough, it must also be enabled to
            // count as death.
            if (_em.HasComponent<DeadTag>(_entity) && _em.IsComponentEnabled<DeadTag>(_entity))
            {
                ReleaseAndClear();
                return;
            }

            LocalTransform entityTransform = _em.GetComponentData<LocalTransform>(_entity);
            transform.position = (Vector3)entityTransform.Position + _offset;
            transform.rotation = entityTransform.Rotation;
        }

        /// <summary>
        /// Covers the pool deactivating the object or the scene tearing down while still bound; the
        /// _active guard prevents a double release after ReleaseAndClear.
        /// </summary>
        private void OnDisable()
        {
            if (_active)
            {
                ReleaseAndClear();
            }
        }

        /// <summary>Binds the follower to an entity so its transform mirrors it until despawn.</summary>
        public void Bind(Entity entity, EntityManager em, CardVfxPool vfxPool, GameObject prefab,
            GameObject instance, Vector3 offset = default)
        {
            _entity = entity;
            _em = em;
            _vfxPool = vfxPool;
            _prefab = prefab;
            _instance = instance;
            _offset = offset;
            _active = true;

            // Snaps into place at once so the first rendered frame is not at the pooled position;
            // if the entity is already gone, only the offset is used and the next LateUpdate
            // releases the instance.
            transform.position = em.Exists(entity)
                ? (Vector3)em.GetComponentData<LocalTransform>(entity).Position + offset
                : offset;
        }

        private void ReleaseAndClear()
        {
            // Cleared first so the OnDisable that Release may trigger does not re-enter and
            // release twice.
            _active = false;
            _vfxPool.OnAttachedReleased(_prefab, _instance);
            _vfxPool = null;
            _prefab = null;
            _instance = null;
        }
    }
}
