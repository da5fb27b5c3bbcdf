/*
 * Attaches the player's animation companion once the player entity exists. It polls an ECS query
 * for PlayerTag each frame, then takes the companion prefab from the shared pool and registers it
 * with AnimationBridge.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using TorneMex.Core.Pooling;
using TorneMex.Core.Player;
using TorneMex.ECS.Components.Player;
using Unity.Entities;
using UnityEngine;
using UnityEngine.Scripting;
using VContainer.Unity;

namespace TorneMex.Game.Animation
{
    public sealed class PlayerCompanionInstaller : IAsyncStartable
    {
        private readonly AnimationBridge _bridge;
        private readonly PlayerStatsSO _playerStats;
        private readonly IPrefabPool _prefabPool;

        [Preserve]
        public PlayerCompanionInstaller(
            AnimationBridge bridge,
            PlayerStatsSO playerStats,
            IPrefabPool prefabPool)
        {
            _bridge = bridge;
            _playerStats = playerStats;
            _prefabPool = prefabPool;
        }

        public async UniTask StartAsync(CancellationToken cancellation)
        {
            GameObject prefab = _playerStats.CompanionPrefab;
            if (prefab == null)
            {
                // Checked before waiting, so a missing prefab fails immediately.
                throw new InvalidOperationException("PlayerStatsSO.CompanionPrefab is not assigned.");
            }

            EntityManager em = World.DefaultGameObjectInjectionWorld.EntityManager;
            EntityQuery query = em.CreateEntityQuery(ComponentType.ReadOnly<PlayerTag>());
            try
            {
                // Yields one frame at a time until the ECS world has created a player entity.
                while (query.IsEmpty)
                {
                    await UniTask.Yield(cancellation);
                    if (cancellation.IsCancellationRequested)
                    {
                        return;
                    }
                }

                // GetSingletonEntity throws if more than one PlayerTag entity matches.
                Entity player = query.GetSingletonEntity();

                GameObject instance = _prefabPool.Acquire(
                    prefab, Vector3.zero, Quaternion.identity, null);
                if (!instance.TryGetComponent<AnimationCompanion>(out AnimationCompanion companion))
                {
                    // The instance goes back to the pool before the throw, so it is not left
                    // acquired.
                    _prefabPool.Release(prefab, instance);
                    throw new InvalidOperationException(
                        $"Player companion prefab '{prefab.name}' is missing AnimationCompanion component.");
                }

                // Registered with no pool key, so the bridge never releases this companion.
                _bridge.RegisterPlayer(player, companion);
            }
            finally
            {
                // Runs on every exit path, including cancellation and the thrown errors.
                query.Dispose();
            }
        }
    }
}
