/*
 * Instantiates one copy of each registered enemy prefab far below the map, lets the copies exist
 * for a short countdown, then destroys them and switches the system off. A private flag splits the
 * work: the first update with a non-empty registry only queues the spawns, and every later update
 * counts the copies down. All structural changes go through the begin-initialization command
 * buffer, so they take effect when it plays back on the next frame rather than at once.
 */
using TorneMex.ECS.Components.Enemy;
using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    /// <summary>
    /// Spawns one instance of every authored enemy prefab far below the map on the first
    /// frame the prefab entry buffer is available, keeps it alive for a couple of frames,
    /// then destroys the entities and disables itself.
    /// </summary>
    [UpdateInGroup(typeof(InitializationSystemGroup))]
    [BurstCompile]
    public partial struct EnemyWarmupSystem : ISystem
    {
        private const int WarmupFrames = 2;

        private bool _spawned;

        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            state.RequireForUpdate<EnemyPrefabEntry>();
            state.RequireForUpdate<Unity.Entities.BeginInitializationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var ecb = SystemAPI
                .GetSingleton<Unity.Entities.BeginInitializationEntityCommandBufferSystem.Singleton>()
                .CreateCommandBuffer(state.WorldUnmanaged);

            if (!_spawned)
            {
                var registryEntity = SystemAPI.GetSingletonEntity<EnemyPrefabEntry>();
                var entries = SystemAPI.GetBuffer<EnemyPrefabEntry>(registryEntity);
                // An empty registry returns with _spawned still false, so the spawn is tried again
                // on the next update.
                if (entries.IsEmpty)
                {
                    return;
                }

                // Offscreen far below the map.
                float3 farAway = new float3(0f, -10_000f, 0f);

                foreach (var entry in entries)
                {
                    var instance = ecb.Instantiate(entry.Prefab);
                    ecb.SetComponent(instance, LocalTransform.FromPosition(farAway));
                    ecb.AddComponent<WarmupEnemyTag>(instance);
                    ecb.AddComponent(instance, new WarmupCountdown { FramesRemaining = WarmupFrames });
                }

                _spawned = true;
                return;
            }

            int stillCounting = 0;
            foreach (var (countdown, entity) in
                     SystemAPI.Query<RefRW<WarmupCountdown>>()
                              .WithAll<WarmupEnemyTag>()
                              .WithEntityAccess())
            {
                // With WarmupFrames at 2, the first counting update takes a copy to 1 and the
                // second takes it to 0, which queues its destruction.
                countdown.ValueRW.FramesRemaining--;
                if (countdown.ValueRW.FramesRemaining <= 0)
                {
                    ecb.DestroyEntity(entity);
                }
                else
                {
                    stillCounting++;
                }
            }

            if (stillCounting == 0)
            {
                // Disabling in the same update that queues the last destructions still lets them
                // happen, because the command buffer plays them back on the next frame.
                state.Enabled = false;
            }
        }
    }
}
