/*
 * Recycles GameObject instances per prefab. The first Acquire, Release or Prewarm creates a hidden
 * root and applies the optional config's caps and pre-warm counts. After that, each prefab lazily
 * gets an ObjectPool whose callbacks instantiate under that root, activate on get, and deactivate
 * and re-park on release. IPoolable components are told about acquire and release. After Dispose,
 * every public call except Dispose throws.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Pool;
using UnityEngine.Scripting;

namespace TorneMex.Core.Pooling
{
    /// <summary>
    /// Default <see cref="IPrefabPool"/> backed by Unity's native ObjectPool.
    /// One <see cref="ObjectPool{T}"/> per prefab, created lazily on first
    /// use. Recycled instances stay parented under the <c>[PrefabPool]</c> root.
    ///
    /// Pass a <see cref="PoolConfigSO"/> to apply per-prefab MaxSize and
    /// PrewarmCount settings; without one, every first-use prefab gets the
    /// <see cref="DefaultMaxSize"/> cap and zero pre-warm.
    /// </summary>
    public sealed class PrefabPool : IPrefabPool, IDisposable
    {
        /// <summary>
        /// Cap for prefabs with no configured MaxSize; once this many inactive instances are held,
        /// further releases destroy the instance instead.
        /// </summary>
        private const int DefaultMaxSize = 256;

        private readonly PoolConfigSO _config;
        private readonly Dictionary<GameObject, ObjectPool<GameObject>> _pools = new();
        /// <summary>
        /// Per-prefab caps filled from the config; read only when a prefab's pool is first created,
        /// so they must be in place before that.
        /// </summary>
        private readonly Dictionary<GameObject, int> _maxSizes = new();

        private Transform _parkingRoot;
        private GameObject _parkingRootGo;
        private bool _disposed;
        private bool _initialized;

        [Preserve]
        public PrefabPool(PoolConfigSO config = null)
        {
            _config = config;
        }

        public GameObject Acquire(GameObject prefab, Vector3 position, Quaternion rotation, Transform parent = null)
        {
            ThrowIfDisposed();
            EnsureInitialized();
            ObjectPool<GameObject> pool = GetOrCreatePool(prefab);
            // Get reuses an inactive instance or creates one under the parking root; either way
            // OnGet activates it before it is positioned.
            GameObject instance = pool.Get();
            Transform t = instance.transform;

            // With no parent the instance stays under the parking root; the pose is applied after
            // reparenting, in world space.
            if (parent != null)
            {
                t.SetParent(parent, false);
            }

            t.SetPositionAndRotation(position, rotation);

            // IPoolable is told only after the instance is active and placed.
            if (instance.TryGetComponent(out IPoolable poolable))
            {
                poolable.OnAcquire();
            }

            return instance;
        }

        public T Acquire<T>(T prefabComponent, Vector3 position, Quaternion rotation, Transform parent = null)
            where T : Component
        {
            GameObject go = Acquire(prefabComponent.gameObject, position, rotation, parent);
            return go.GetComponent<T>();
        }

        public void Release(GameObject prefab, GameObject instance)
        {
            ThrowIfDisposed();
            EnsureInitialized();
            // OnRelease runs while the instance is still active and under the caller's parent; the
            // pool's release callback deactivates and re-parks it afterward.
            if (instance.TryGetComponent(out IPoolable poolable))
            {
                poolable.OnRelease();
            }

            // Releasing for a prefab that was never acquired still creates its pool, and with
            // collectionCheck off a second release of the same instance is not detected.
            ObjectPool<GameObject> pool = GetOrCreatePool(prefab);
            pool.Release(instance);
        }

        public void Release<T>(T prefabComponent, T instance) where T : Component
        {
            Release(prefabComponent.gameObject, instance.gameObject);
        }

        public void Prewarm(GameObject prefab, int count)
        {
            ThrowIfDisposed();
            EnsureInitialized();
            if (count <= 0)
            {
                return;
            }

            ObjectPool<GameObject> pool = GetOrCreatePool(prefab);
            using PooledObject<List<GameObject>> scratch = ListPool<GameObject>.Get(out List<GameObject> held);
            // Everything is taken out before anything goes back, so Get never returns one instance
            // twice. Parked instances count toward count: 3 parked and count 5 creates 2. Returns
            // over the cap are destroyed, so count 300 with the default cap keeps 256.
            for (int i = 0; i < count; i++)
            {
                held.Add(pool.Get());
            }

            for (int i = 0; i < held.Count; i++)
            {
                pool.Release(held[i]);
            }
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;

            foreach (ObjectPool<GameObject> pool in _pools.Values)
            {
                pool.Dispose();
            }

            _pools.Clear();
            _maxSizes.Clear();

            // Destroying the root also takes any active instances still parented under it;
            // instances moved to other parents are left alone.
            if (_parkingRootGo != null)
            {
                UnityEngine.Object.Destroy(_parkingRootGo);
                _parkingRootGo = null;
                _parkingRoot = null;
            }
        }

        // -----------------------------------------------------------------
        // Internals
        // -----------------------------------------------------------------

        private void EnsureInitialized()
        {
            if (_initialized)
            {
                return;
            }

            _parkingRootGo = new GameObject("[PrefabPool]");
            _parkingRoot = _parkingRootGo.transform;
            // Marked before ApplyConfig so that its Prewarm calls pass straight through the check
            // above instead of recursing.
            _initialized = true;

            ApplyConfig();
        }

        private void ApplyConfig()
        {
            if (_config == null)
            {
                return;
            }

            foreach (PoolConfigSO.Entry entry in _config.Entries)
            {
                if (entry.Prefab == null)
                {
                    continue;
                }

                // The MaxSize is stored before the same entry's prewarm, so that pool is built
                // with it; entries with a null prefab are skipped.
                if (entry.MaxSize > 0)
                {
                    _maxSizes[entry.Prefab] = entry.MaxSize;
                }

                if (entry.PrewarmCount > 0)
                {
                    Prewarm(entry.Prefab, entry.PrewarmCount);
                }
            }
        }

        private ObjectPool<GameObject> GetOrCreatePool(GameObject prefab)
        {
            if (_pools.TryGetValue(prefab, out ObjectPool<GameObject> pool))
            {
                return pool;
            }

            // Example: a config entry with MaxSize 32 gives maxSize 32, and any unconfigured
            // prefab gets 256; defaultCapacity only sizes the initial stack.
            int maxSize = _maxSizes.TryGetValue(prefab, out int configured) ? configured : DefaultMaxSize;

            pool = new ObjectPool<GameObject>(
                createFunc: () => CreateInstance(prefab),
                actionOnGet: OnGet,
                actionOnRelease: OnReleaseToPool,
                actionOnDestroy: OnDestroyInstance,
                collectionCheck: false,
                defaultCapacity: 16,
                maxSize: maxSize);

            _pools[prefab] = pool;
            return pool;
        }

        private GameObject CreateInstance(GameObject prefab)
        {
            GameObject instance = UnityEngine.Object.Instantiate(prefab, _parkingRoot);
            instance.SetActive(false);
            return instance;
        }

        private static void OnGet(GameObject instance)
        {
            instance.SetActive(true);
        }

        private void OnReleaseToPool(GameObject instance)
        {
            instance.SetActive(false);
            instance.transform.SetParent(_parkingRoot, false);
        }

        private static void OnDestroyInstance(GameObject instance)
        {
            UnityEngine.Object.Destroy(instance);
        }

        private void ThrowIfDisposed()
        {
            if (_disposed)
            {
                throw new ObjectDisposedException(nameof(PrefabPool));
            }
        }
    }
}
