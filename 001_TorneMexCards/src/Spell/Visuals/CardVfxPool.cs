using System;
using System.Collections.Generic;
using Cysharp.Threading.Tasks;
using TorneMex.Core.Pooling;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using VContainer;

namespace TorneMex.Cards.Spell.Visuals
{
    /// <summary>
    ///     Pools and plays VFX prefabs for spell card effects. Singleton so ECS systems
    ///     can call Spawn without requiring DI in the ECS domain.
    ///     Injected via VContainer to provide the shared IPrefabPool.
    /// </summary>
    public sealed class CardVfxPool : MonoBehaviour
    {
        /// <summary>
        /// Keys are Unity instance ids, so each entry lives only while the instance is out of the
        /// pool and is removed on release.
        /// </summary>
        private readonly Dictionary<int, GameObject> _instanceToPrefab = new();
        /// <summary>
        /// Holds the prefab-authored scale so a pooled instance can be rescaled from its base each
        /// reuse instead of compounding radius multipliers.
        /// </summary>
        private readonly Dictionary<int, Vector3> _originalScales = new();
        /// <summary>
        /// Caches the first child ParticleSystem, which may be null; a null entry is stored too, so
        /// the lookup is not repeated.
        /// </summary>
        private readonly Dictionary<int, ParticleSystem> _particleSystems = new();
        private IPrefabPool _pool;

        public static CardVfxPool Instance { get; private set; }

        private void Awake()
        {
            // Last Awake wins; OnDestroy clears the reference only if it still points here, so a
            // newer instance is never nulled by an older one's teardown.
            Instance = this;
        }

        private void OnDestroy()
        {
            if (Instance == this)
            {
                Instance = null;
            }
        }

        /// <summary>
        /// Clears the static when play mode starts without a domain reload, so a destroyed instance
        /// from a previous session is not reused.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatic()
        {
            Instance = null;
        }

        [Inject]
        public void Construct(IPrefabPool pool)
        {
            _pool = pool;
        }

        /// <summary>
        /// Radius scales every axis by its diameter: a radius of 1.5 on a prefab scaled (1,1,1)
        /// gives (3,3,3). A radius of zero or below keeps the prefab scale.
        /// </summary>
        public void Spawn(GameObject prefab, float3 position, float duration, float radius = 0f)
        {
            if (!prefab)
            {
                return;
            }

            // Parented under this object, so instances are destroyed with the scene and the
            // lifecycle task is cancelled by destroyCancellationToken.
            GameObject instance = _pool.Acquire(prefab, position, Quaternion.identity, transform);
            int instanceId = instance.GetInstanceID();
            _instanceToPrefab[instanceId] = prefab;

            if (radius > 0f)
            {
                ApplyRadius(instance, radius);
            }

            ParticleSystem ps = GetCachedParticleSystem(instance, instanceId);
            ps?.Play(true);

            // Fire-and-forget: release happens when the task finishes, not here.
            VfxLifecycle(prefab, instance, duration, ps).Forget();
        }

        /// <summary>
        ///     Plays a card VFX prefab attached to an entity. Each frame the prefab tracks
        ///     the entity's <c>LocalTransform</c> + offset until death/despawn, at which
        ///     point it returns to the pool.
        ///     Prefab MUST carry a <c>ProjectileVfxFollower</c> component; a prefab without one
        ///     is returned to the pool and an exception is thrown.
        /// </summary>
        public GameObject SpawnAttached(GameObject prefab, Entity entity, EntityManager em, Vector3 offset = default)
        {
            if (!prefab)
            {
                return null;
            }

            // Position is left at default because Bind places the instance on the entity straight
            // away.
            GameObject instance = _pool.Acquire(prefab, default, Quaternion.identity, transform);
            int instanceId = instance.GetInstanceID();
            _instanceToPrefab[instanceId] = prefab;

            if (!instance.TryGetComponent(out ProjectileVfxFollower follower))
            {
                // Asset-authoring bug, not a runtime condition — surface it loudly instead of
                // falling back to AddComponent.
                _instanceToPrefab.Remove(instanceId);
                _pool.Release(prefab, instance);
                throw new InvalidOperationException($"VFX prefab '{prefab.name}' is missing ProjectileVfxFollower; add it in the prefab.");
            }

            // The particle system is looked up only after the follower check, so a rejected prefab
            // leaves no cache entry.
            ParticleSystem ps = GetCachedParticleSystem(instance, instanceId);
            ps?.Play(true);

            follower.Bind(entity, em, this, prefab, instance, offset);
            return instance;
        }

        /// <summary>Called by ProjectileVfxFollower when an attached instance is released.</summary>
        internal void OnAttachedReleased(GameObject prefab, GameObject instance)
        {
            // Mirrors the cleanup in VfxLifecycle, except the scale is not restored; attached
            // spawns never call ApplyRadius.
            int instanceId = instance.GetInstanceID();
            _instanceToPrefab.Remove(instanceId);
            _particleSystems.Remove(instanceId);
            _originalScales.Remove(instanceId);

            _pool.Release(prefab, instance);
        }

        private ParticleSystem GetCachedParticleSystem(GameObject instance, int id)
        {
            if (_particleSystems.TryGetValue(id, out ParticleSystem ps))
            {
                return ps;
            }

            ps = instance.GetComponentInChildren<ParticleSystem>();
            _particleSystems[id] = ps;
            return ps;
        }

        private void ApplyRadius(GameObject instance, float radius)
        {
            int instanceId = instance.GetInstanceID();

            // Only the first call per instance id records the scale, so later calls always
            // multiply from the prefab-authored size.
            if (!_originalScales.TryGetValue(instanceId, out Vector3 scale))
            {
                scale = instance.transform.localScale;
                _originalScales[instanceId] = scale;
            }

            instance.transform.localScale = new Vector3(
                scale.x * radius * 2f,
                scale.y * radius * 2f,
                scale.z * radius * 2f);
        }

        private async UniTaskVoid VfxLifecycle(GameObject prefab, GameObject instance, float duration, ParticleSystem ps)
        {
            try
            {
                // A duration of zero or below skips the timed stop and waits only for the
                // particles to die out on their own.
                if (duration > 0f)
                {
                    await UniTask.WaitForSeconds(duration,
                        cancellationToken: destroyCancellationToken);

                    // StopEmitting lets live particles finish, so the following wait covers their
                    // fade-out.
                    ps?.Stop(true, ParticleSystemStopBehavior.StopEmitting);
                }

                if (ps != null)
                {
                    // The ps == null check covers a destroyed ParticleSystem under Unity's
                    // overloaded null.
                    await UniTask.WaitUntil(() => ps == null || !ps.IsAlive(),
                        cancellationToken: destroyCancellationToken);
                }

                int instanceId = instance.GetInstanceID();
                _instanceToPrefab.Remove(instanceId);
                _particleSystems.Remove(instanceId);
                // The scale is restored before release so the next Acquire starts from the
                // authored size.
                if (_originalScales.TryGetValue(instanceId, out Vector3 originalScale))
                {
                    instance.transform.localScale = originalScale;
                    _originalScales.Remove(instanceId);
                }

                _pool.Release(prefab, instance);
            }
            catch (OperationCanceledException)
            {
                // Scene was destroyed before VFX finished — nothing to release.
            }
        }
    }
}
