using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using Unity.Burst;
using Unity.Entities;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Enemy
{
    /// <summary>
    /// Consumes <see cref="EnemySpawnRequest"/> singleton-buffer entries and instantiates the
    /// corresponding enemy prefab from <see cref="EnemyPrefabEntry"/> at the requested world position.
    /// Each instantiated entity receives a <see cref="PendingCompanionAttach"/> component carrying
    /// the enemy identity, position and variant flag.
    /// </summary>
    [UpdateInGroup(typeof(SimulationSystemGroup))]
    [BurstCompile]
    public partial struct EnemySpawnSystem : ISystem
    {
        [BurstCompile]
        public void OnCreate(ref SystemState state)
        {
            // Skips the update entirely until a request buffer singleton exists.
            state.RequireForUpdate<EnemySpawnRequest>();
            state.RequireForUpdate<EnemyPrefabEntry>();
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // Singleton buffer: only one entity holds it at a time.
            DynamicBuffer<EnemySpawnRequest> requests = SystemAPI.GetSingletonBuffer<EnemySpawnRequest>();
            // Empty buffer exits before touching the registry or creating a command buffer.
            if (requests.IsEmpty)
                return;

            DynamicBuffer<EnemyPrefabEntry> registry = SystemAPI.GetSingletonBuffer<EnemyPrefabEntry>(isReadOnly: true);
            EntityCommandBuffer ecb = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>()
                                               .CreateCommandBuffer(state.WorldUnmanaged);

            // Requests are processed in buffer order; duplicates each spawn their own instance.
            for (int i = 0; i < requests.Length; i++)
            {
                EnemySpawnRequest req = requests[i];

                // Resolve prefab from registry.
                Entity prefab = Entity.Null;
                for (int j = 0; j < registry.Length; j++)
                {
                    // Linear search; first matching registry entry wins if ids repeat.
                    if (registry[j].EnemyId.Equals(req.EnemyId))
                    {
                        prefab = registry[j].Prefab;
                        break;
                    }
                }

                // Unknown ids are dropped silently and still cleared below, so they are never
                // retried.
                if (prefab == Entity.Null)
                    continue;

                // Instantiate from baked prefab — no GameObject.Instantiate.
                Entity instance = ecb.Instantiate(prefab);

                // Set world transform to the requested spawn position.
                LocalTransform spawnTransform = LocalTransform.FromPosition(req.Position);
                // LocalToWorld is written too so the instance has a correct matrix before the
                // transform systems next run.
                ecb.SetComponent(instance, spawnTransform);
                ecb.SetComponent(instance, new Unity.Transforms.LocalToWorld { Value = spawnTransform.ToMatrix() });

                // Skip stat-scale path when scales are identity (common path) to reduce
                // ECB command count and avoid unnecessary component reads/writes.
                if (req.DamageScale != 1f || req.SpeedScale != 1f || req.HealthScale != 1f)
                {
                    // Apply per-instance stat scaling so wave variety (toughened/swift) is preserved.
                    EnemyStatsData stats = SystemAPI.GetComponent<EnemyStatsData>(prefab);
                    // Scaling starts from the prefab's values, not the instance's, since the
                    // instance only exists once the command buffer plays back.
                    stats.ContactDamage *= req.DamageScale;
                    ecb.SetComponent(instance, stats);

                    // All three components are rewritten whenever any scale differs from one;
                    // unchanged scales multiply by one.
                    MoveSpeedData speed = SystemAPI.GetComponent<MoveSpeedData>(prefab);
                    speed.BaseSpeed *= req.SpeedScale;
                    ecb.SetComponent(instance, speed);

                    HealthData hp = SystemAPI.GetComponent<HealthData>(prefab);
                    // Current and Max scale together so a full-health prefab stays at full health,
                    // e.g. 50/50 with scale 1.5 gives 75/75.
                    hp.Current *= req.HealthScale;
                    hp.Max *= req.HealthScale;
                    ecb.SetComponent(instance, hp);
                }

                // Transfer enemy identity to companion-link pending tag.
                ecb.AddComponent(instance, new PendingCompanionAttach
                {
                    EnemyId = req.EnemyId,
                    Position = req.Position,
                    IsHighVariant = req.IsHighVariant
                });
            }

            // Cleared after the loop so each request is consumed exactly once, including those
            // whose prefab was not found.
            requests.Clear();
        }
    }
}
