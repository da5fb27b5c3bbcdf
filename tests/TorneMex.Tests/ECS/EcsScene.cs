/*
 * Builds the ECS fixture most test classes start from. The constructor resets FrameRunner, creates
 * the default world, builds the authoring objects and their assets, and bakes them. It then reads
 * the enemy and orb prefab entities back out of the baked registries. The remaining members wrap
 * EntityManager calls for reading, writing and spawning. Step advances FrameRunner one frame at a
 * time and turns any exception a system logs into a thrown one.
 */
using System;
using System.Linq;
using TorneMex.Core.Enemies;
using TorneMex.Core.Events;
using TorneMex.Core.Player;
using TorneMex.Game.Authoring;
using TorneMex.Game.Bridges.Player;
using TorneMex.Game.Data;
using TorneMex.Game.Enemies.Data;
using TorneMex.Game.Run.Data;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;

namespace TorneMex.Tests.ECS
{
    /// <summary>The default world with the game's authoring objects baked as the game scene holds them: a player
    /// (100 HP, speed 5) at the origin, the game singleton, one enemy type "grunt" (prefab), the XP registry with its
    /// orb prefab, and the status tint config; plus the PlayerHealthObserver the scope injects with its SignalBus.</summary>
    public sealed class EcsScene
    {
        /// <summary>
        /// These constants are written into the assets below and also serve the tests as expected
        /// values.
        /// </summary>
        public const string EnemyId = "grunt";
        public const float EnemyHealth = 10f, EnemySpeed = 2f, ContactDamage = 5f, AttackRange = 1.5f, AttackCooldown = 1f;
        public const int EnemyXp = 3, DefaultXp = 1;
        public const float MagnetRadius = 3f, CollectRadius = 0.5f, MagnetSpeed = 10f;

        public readonly World World;
        /// <summary>
        /// Player through TintConfig are the primary entities of the baked objects; the two prefabs
        /// are read out of registry data.
        /// </summary>
        public readonly Entity Player, Singleton, EnemyRegistry, XpRegistry, TintConfig, EnemyPrefab, OrbPrefab;
        public readonly SignalBus Bus = new();
        public readonly PlayerHealthObserver Health;
        public EntityManager Em => World.EntityManager;

        /// <summary>Resets the frame runner, creates the default world and bakes the scene.</summary>
        public EcsScene()
        {
            // The reset runs before the world is created, so frame state from an earlier scene
            // does not carry over.
            FrameRunner.Reset();
            World = DefaultWorldInitialization.Initialize("Test World");

            // Separation is enabled with radius 1 and weight 1, the values the separation tests
            // rely on.
            var enemyStats = ScriptableObject.CreateInstance<EnemyStatsSO>()
                .Set("_contactDamage", ContactDamage).Set("_attackRange", AttackRange).Set("_attackCooldown", AttackCooldown)
                .Set("_maxHealth", EnemyHealth).Set("_moveSpeed", EnemySpeed)
                .Set("_separationRadius", 1f).Set("_separationWeight", 1f).Set("_separationEnabled", true);
            var enemyDef = ScriptableObject.CreateInstance<EnemyDefinitionSO>()
                .Set("_enemyId", EnemyId).Set("_stats", enemyStats).Set("_xpReward", EnemyXp);
            // Both are created as prefabs and are left out of the bake list. They become Prefab
            // entities only because the registries reference them.
            var enemyGo = GameObject.CreatePrefab("Enemy");
            enemyGo.AddComponent<EnemyAuthoring>().Definition = enemyDef;
            var orbGo = GameObject.CreatePrefab("XpOrb");
            orbGo.AddComponent<XpOrbAuthoring>();

            var player = new GameObject("Player");
            player.AddComponent<PlayerAuthoring>().Set("_stats", ScriptableObject.CreateInstance<PlayerStatsSO>());
            var singleton = new GameObject("GameSingleton");
            singleton.AddComponent<GameSingletonAuthoring>().Set("_separationGrid", ScriptableObject.CreateInstance<EnemySeparationGridConfigSO>());
            var registry = new GameObject("EnemyPrefabRegistry");
            // A single mapping pairs the definition with its prefab, so registry index 0 is the
            // only entry.
            registry.AddComponent<EnemyPrefabRegistryAuthoring>().Entries = new[] { new EnemyPrefabMapping { Definition = enemyDef, EnemyPrefabGO = enemyGo } };
            var xp = new GameObject("XpRewardRegistry");
            // The XP registry takes the same definition, which supplies the reward of 3, plus a
            // leveling config built from the constants.
            xp.AddComponent<XpRewardRegistryAuthoring>().Set("_orbPrefab", orbGo).Set("_enemies", new[] { enemyDef })
                .Set("_levelingConfig", ScriptableObject.CreateInstance<LevelingConfigSO>().Set("_magnetRadius", MagnetRadius)
                    .Set("_collectRadius", CollectRadius).Set("_magnetSpeed", MagnetSpeed).Set("_defaultXpReward", DefaultXp));
            var tint = new GameObject("StatusTintConfig");
            tint.AddComponent<StatusTintConfigAuthoring>().Set("_config", ScriptableObject.CreateInstance<StatusTintConfigSO>());

            // The tuple below relies on Bake returning one primary entity per object, in the order
            // the objects were passed.
            var baked = Baking.Bake(World, player, singleton, registry, xp, tint);
            (Player, Singleton, EnemyRegistry, XpRegistry, TintConfig) = (baked[0], baked[1], baked[2], baked[3], baked[4]);
            // The prefab entity is read from the baked buffer, not from enemyGo, because only the
            // entity exists in the world.
            EnemyPrefab = Em.GetBuffer<TorneMex.ECS.Components.Enemy.EnemyPrefabEntry>(EnemyRegistry)[0].Prefab;
            OrbPrefab = Em.GetComponentData<TorneMex.ECS.Components.Xp.XpOrbConfig>(XpRegistry).OrbPrefab;
            // Construct is called by hand with the scene's Bus, the same bus the tests read.
            Health = new GameObject("PlayerHealth").AddComponent<PlayerHealthObserver>();
            Health.Construct(Bus);
        }

        /// <summary>A live enemy instantiated from the baked prefab at the given position.</summary>
        public Entity SpawnEnemy(float3 position)
        {
            // Instantiate drops the Prefab tag, so the copy is a live enemy that systems will
            // process.
            var e = Em.Instantiate(EnemyPrefab);
            SetPos(e, position);
            return e;
        }

        public T Get<T>(Entity e) where T : struct, IComponentData => Em.GetComponentData<T>(e);
        public void Set<T>(Entity e, T value) where T : struct, IComponentData => Em.SetComponentData(e, value);
        public DynamicBuffer<T> Buffer<T>(Entity e) where T : struct, IBufferElementData => Em.GetBuffer<T>(e);
        /// <summary>
        /// The buffer is copied into a managed array, so the result stays readable after later
        /// frames change or invalidate the buffer.
        /// </summary>
        public T[] Items<T>(Entity e) where T : struct, IBufferElementData
        {
            var b = Buffer<T>(e);
            var items = new T[b.Length];
            for (int i = 0; i < items.Length; i++) items[i] = b[i];
            return items;
        }

        /// <summary>Live (non-prefab) entities that have T enabled.</summary>
        public Entity[] With<T>()
        {
            // A default query excludes prefab entities and entities whose T is disabled, which is
            // why only live entities with T enabled come back.
            var found = Em.CreateEntityQuery(typeof(T)).ToEntityArray(Unity.Collections.Allocator.Temp);
            var all = new Entity[found.Length];
            for (int i = 0; i < all.Length; i++) all[i] = found[i];
            return all;
        }

        public float3 Pos(Entity e) => Get<LocalTransform>(e).Position;
        public void SetPos(Entity e, float3 p)
        {
            var t = Get<LocalTransform>(e);
            t.Position = p;
            Set(e, t);
        }
        /// <summary>
        /// This reads the tag's enabled state; the check throws on an entity that lacks DeadTag.
        /// </summary>
        public bool Dead(Entity e) => Em.IsComponentEnabled<TorneMex.ECS.Components.Health.DeadTag>(e);

        /// <summary>Runs the frames in which EnemyWarmupSystem's offscreen instance (an EnemyTag at XZ 0,0) lives.</summary>
        public void PastWarmup() => Step(4);

        /// <summary>Runs frames; a system exception (which the world only logs, as Unity does) fails the test.</summary>
        public void Step(int frames = 1, float deltaTime = 1f / 60f)
        {
            // Each frame is checked on its own, so the failure points to the frame in which a
            // system first logged an exception.
            for (int i = 0; i < frames; i++)
            {
                FrameRunner.Step(deltaTime);
                // When nothing was logged, FirstOrDefault yields a default entry whose message is
                // null, and the check below passes.
                var error = Debug.Logs.FirstOrDefault(l => l.type == LogType.Exception);
                if (error.message != null) throw new InvalidOperationException("A system threw: " + error.message);
            }
        }
    }
}
