/*
 * Maps enemy ids to companion prefabs and routes acquisitions and releases through a shared prefab
 * pool. StartAsync fills the map from the enemy definitions and prewarms instances, so any Acquire
 * made before it returns null.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using TorneMex.Core.Pooling;
using TorneMex.Game.Enemies.Data;
using UnityEngine;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Game.Animation
{
    public sealed class AnimationCompanionPool : IAnimationCompanionFactory, IAsyncStartable, IDisposable
    {
        /// <summary>
        /// Number of instances created ahead of time for each registered prefab.
        /// </summary>
        private const int PrewarmCount = 8;

        private readonly IReadOnlyList<EnemyDefinitionSO> _definitions;
        private readonly IPrefabPool _prefabPool;
        private readonly Dictionary<string, GameObject> _prefabs = new();

        [Preserve]
        public AnimationCompanionPool(IReadOnlyList<EnemyDefinitionSO> definitions, IPrefabPool prefabPool)
        {
            _definitions = definitions;
            _prefabPool = prefabPool;
        }

        public AnimationCompanion Acquire(string enemyId, Vector3 position)
        {
            if (!_prefabs.TryGetValue(enemyId, out GameObject prefab))
            {
                // An unknown id yields null rather than an exception.
                return null;
            }

            GameObject instance = _prefabPool.Acquire(prefab, position, Quaternion.identity, null);
            return instance.GetComponent<AnimationCompanion>();
        }

        public void Release(string enemyId, AnimationCompanion companion)
        {
            if (!_prefabs.TryGetValue(enemyId, out GameObject prefab))
            {
                // Release is strict, unlike Acquire, and throws for an unknown id.
                throw new InvalidOperationException(
                    $"AnimationCompanionPool.Release called for unregistered enemyId '{enemyId}'.");
            }

            _prefabPool.Release(prefab, companion.gameObject);
        }

        public UniTask StartAsync(CancellationToken cancellation)
        {
            foreach (EnemyDefinitionSO definition in _definitions)
            {
                // Definitions that are null or lack a companion prefab are skipped and never
                // registered.
                if (definition == null)
                {
                    continue;
                }

                GameObject prefab = definition.CompanionPrefab;
                if (prefab == null)
                {
                    continue;
                }

                // A later definition with the same EnemyId replaces the earlier mapping, but both
                // prefabs get prewarmed.
                _prefabs[definition.EnemyId] = prefab;
                _prefabPool.Prewarm(prefab, PrewarmCount);
            }

            return UniTask.CompletedTask;
        }

        public void Dispose()
        {
            // Only the mapping is forgotten; pooled instances are left to the prefab pool.
            _prefabs.Clear();
        }
    }
}
