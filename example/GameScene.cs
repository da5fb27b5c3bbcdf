// Host code (not game code): what the Unity editor and the Game scene would hold. It makes the assets the
// scope's serialized fields point at, bakes the subscene's authoring objects into the default world, places the
// scene's components and builds GameLifetimeScope. Shared by the example and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FMODUnity;
using TorneMex.Cards.Audio;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Shared;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Visuals;
using TorneMex.Core.Enemies;
using TorneMex.Core.Events;
using TorneMex.Core.Input;
using TorneMex.Core.Player;
using TorneMex.Core.Telemetry;
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Shared;
using TorneMex.ECS.Components.Spawning;
using TorneMex.ECS.Components.Status;
using TorneMex.Game.Animation;
using TorneMex.Game.Audio.Player;
using TorneMex.Game.Authoring;
using TorneMex.Game.Bridges.Enemy;
using TorneMex.Game.Bridges.Xp;
using TorneMex.Game.Damage;
using TorneMex.Game.Data;
using TorneMex.Game.DI;
using TorneMex.Game.Enemies.Audio;
using TorneMex.Game.Enemies.Data;
using TorneMex.Game.Milestones.Data;
using TorneMex.Game.Run.Audio;
using TorneMex.Game.Run.Data;
using TorneMex.Game.SlowMo;
using TorneMex.Game.Spawning;
using TorneMex.Game.Spawning.Data;
using TorneMex.Game.UI.CardPick;
using TorneMex.Game.UI.GameOver;
using TorneMex.Game.UI.HUD.Managers;
using TorneMex.Game.UI.PauseMenu.Managers;
using TorneMex.UI.Audio;
using Unity.Entities;
using UnityEngine;
using VContainer;

namespace TorneMex.Example
{
    /// <summary>
    /// Holds what a loaded Game scene exposes to callers: the built scope, the default ECS world,
    /// the baked player entity and the assets a caller may want to drive or inspect. Load creates
    /// all of these, stores the scope's field values in _scopeFields and then calls OpenScene,
    /// which reads them, so Load must run first.
    /// </summary>
    public sealed class GameScene
    {
        /// <summary>
        /// This is the only enemy id the scene defines, and Grunt's _enemyId is set to it.
        /// </summary>
        public const string EnemyId = "grunt";
        /// <summary>
        /// OpenScene assigns this, and it stays null until then, so Bus and Resolve throw
        /// NullReferenceException if used before a scene is open.
        /// </summary>
        public GameLifetimeScope Scope;
        /// <summary>
        /// The subscene is baked into this world, which Load creates before the scope is built.
        /// </summary>
        public World World;
        /// <summary>
        /// Load takes index 0 of the bake result as this entity, because the Player authoring
        /// object is added to the list first.
        /// </summary>
        public Entity Player;
        (string field, object value)[] _scopeFields;
        /// <summary>
        /// These are kept after Load so callers can reach the same instances the scope and the
        /// baked entities were given, e.g. SlowMo with its 0.25 time scale.
        /// </summary>
        public EnemyDefinitionSO Grunt;
        public SpawnProfileSO Profile;
        public SpellCardSO ChainLightning, Fireball, PetrolPool;
        public PlayerAudioConfigSO PlayerAudio;
        public InputReader Input;
        public SlowMoConfigSO SlowMo;
        public DamageNumberConfigSO DamageNumbers;

        /// <summary>
        /// Resolved from the container on every access rather than cached.
        /// </summary>
        public SignalBus Bus => Scope.Container.Resolve<SignalBus>();
        public T Resolve<T>() => Scope.Container.Resolve<T>();

        /// <summary>Fills a serialized field (or [field: SerializeField] property), as loading the asset would.</summary>
        public static T Set<T>(T target, string field, object value)
        {
            // Walks from the runtime type up through its base types, so a private field declared
            // on a base class is still found. DeclaredOnly limits each step to that type's own
            // fields.
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                // Tries the plain field name first, then the auto-property backing field name, so
                // asking for MaxHealth also matches <MaxHealth>k__BackingField.
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? t.GetField($"<{field}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f == null) continue;
                // The first match wins, so a field on the most derived type is used before a
                // same-named field on a base type.
                f.SetValue(target, value);
                return target;
            }
            // Reached only when no type in the chain has the field or its backing field, so a
            // misspelt name throws here instead of leaving a default value behind.
            throw new MissingFieldException(target.GetType().Name, field);
        }

        /// <summary>An asset as Unity loads it: its serialized fields first, then its OnEnable.</summary>
        static T Asset<T>(string name, params (string field, object value)[] fields) where T : ScriptableObject =>
            ScriptableObject.LoadAsset<T>(asset =>
            {
                // The name is set before the fields. Code that reads name depends on it, e.g.
                // MilestoneSO's SaveId fallback and RunLifecycleHandler's character id.
                asset.name = name;
                // Fields are applied in the order given, so a later entry for the same field
                // overwrites an earlier one.
                foreach (var (field, value) in fields) Set(asset, field, value);
            });

        /// <summary>A serialized list of an owner's nested [Serializable] row type, each row filled field by field.</summary>
        public static IList Rows<TOwner>(string rowType, IEnumerable<(string field, object value)[]> rows)
        {
            // Looks up the row type by name among TOwner's public and non-public nested types,
            // e.g. ModifierEntry under PokerModifiers. A wrong name yields null, and
            // MakeGenericType on the next line then throws.
            Type type = typeof(TOwner).GetNestedType(rowType, BindingFlags.NonPublic | BindingFlags.Public);
            // Builds a List of the row type at runtime, so Set can assign the result to a field
            // typed as a list of that row.
            var list = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(type));
            foreach (var fields in rows)
            {
                // Each row starts from the type's default instance, and any field not named keeps
                // its default.
                object row = Activator.CreateInstance(type);
                // Unlike Set, this uses GetField's default binding, so row fields must be public
                // instance fields. For a struct row the single box is changed in place, and
                // list.Add then copies that changed value in.
                foreach (var (field, value) in fields) type.GetField(field).SetValue(row, value);
                list.Add(row);
            }
            return list;
        }

        /// <summary>
        /// Creates a GameObject with one T component, records the object in the list and fills the
        /// component's serialized fields by name.
        /// </summary>
        static T Component<T>(string name, List<GameObject> into, bool active, params (string field, object value)[] fields) where T : Component
        {
            var go = new GameObject(name);
            // Deactivating before AddComponent makes Awake and OnEnable wait until the object is
            // activated, which is after the fields below are set. With active true, Awake runs
            // inside AddComponent, before any field is filled.
            go.SetActive(active);
            // The object is recorded before the component is added, so the caller's list holds
            // every created object for later baking, destroying or activation.
            into.Add(go);
            var c = go.AddComponent<T>();
            foreach (var (field, value) in fields) Set(c, field, value);
            return c;
        }

        /// <summary>A companion prefab: an animator and a renderer whose material has a _BaseColor to tint.</summary>
        static GameObject CompanionPrefab(string name, Color color)
        {
            var prefab = GameObject.CreatePrefab(name);
            // The tint goes through _BaseColor, the base colour property of the URP Lit shader.
            var material = new Material(Shader.Find("Universal Render Pipeline/Lit"));
            material.SetColor("_BaseColor", color);
            prefab.AddComponent<MeshRenderer>().sharedMaterial = material;
            // The AnimationCompanion's _animator field is pointed at an Animator on the same
            // prefab object.
            Set(prefab.AddComponent<AnimationCompanion>(), "_animator", prefab.AddComponent<Animator>());
            return prefab;
        }

        /// <summary>
        /// The projectile values default to 0, which is what ChainLightning and PetrolPool use.
        /// </summary>
        static SpellEffect Effect(EffectBlob config, float speed = 0f, float lifetime = 0f, float hitRadius = 0f)
        {
            var effect = new SpellEffect { ProjectileSpeed = speed, ProjectileLifetime = lifetime, ProjectileHitRadius = hitRadius };
            // The three projectile values are set through the initializer, and the config goes
            // into the private _config field by reflection.
            return Set(effect, "_config", config);
        }

        /// <summary>
        /// Builds a spell card asset with exactly one effect, and its card name equals its asset
        /// name. A null hitSfx leaves _sfxOnHit at its default, as it does for ChainLightning and
        /// PetrolPool.
        /// </summary>
        static SpellCardSO Spell(string name, SpellEffect effect, string playSfx, string hitSfx = null) => Asset<SpellCardSO>(name,
            ("CardName", name), ("_effects", new[] { effect }), ("_sfxOnPlay", EventReference.Find(playSfx)),
            ("_sfxOnHit", hitSfx == null ? default : EventReference.Find(hitSfx)));

        /// <summary>Makes the default world, the assets and the scene, and builds the scope (its Awake); the scene's
        /// other components are activated right after it.</summary>
        public static GameScene Load()
        {
            // Steps run in order: assets, then the baked subscene, then the scope fields, and
            // finally the scene objects with the scope.
            var s = new GameScene();
            // The root scene's analytics object (DontDestroyOnLoad); the player has given consent in the settings.
            new GameObject("GameAnalytics").AddComponent<GameAnalyticsTelemetryService>().GrantConsent();

            // Assets.
            var stats = Asset<EnemyStatsSO>("GruntStats", ("_contactDamage", 4f), ("_attackRange", 1.5f), ("_attackCooldown", 1f),
                ("_maxHealth", 30f), ("_moveSpeed", 2f), ("_separationRadius", 0.8f), ("_separationWeight", 1f), ("_separationEnabled", true));
            // Grunt drops 3 XP and uses GruntStats. The same definition instance is also given to
            // the prefab registry, the XP registry, the enemy authoring object and the scope.
            s.Grunt = Asset<EnemyDefinitionSO>("Grunt", ("_enemyId", EnemyId), ("_stats", stats), ("_xpReward", 3),
                ("_companionPrefab", CompanionPrefab("GruntCompanion", new Color(0.8f, 0.3f, 0.3f))));
            // Each curve is linear from t=0 to t=60 seconds. At 30 s Evaluate returns health 2,
            // speed 1.25 and damage 1.5.
            var curve = Asset<TimeScalingCurveSO>("Scaling", ("_health", AnimationCurve.Linear(0f, 1f, 60f, 3f)),
                ("_speed", AnimationCurve.Linear(0f, 1f, 60f, 1.5f)), ("_damage", AnimationCurve.Linear(0f, 1f, 60f, 2f)));
            // Caps alive enemies at 12 and spawns on a ring between radius 4 and 6. Both entries
            // leave EndTime at 0, and the horde row also leaves SpawnRate at 0.
            s.Profile = Asset<SpawnProfileSO>("Wave1", ("_maxAliveEnemies", 12), ("_scalingCurve", curve),
                ("_useBaseScaling", true), ("_baseScaling", new ScalingParams(1.5f, 1f, 1.25f)),
                ("_shapeConfig", new SpawnShapeConfig { Shape = SpawnShape.Ring, RingMinRadius = 4f, RingMaxRadius = 6f }),
                ("_entries", new List<SpawnEntry>
                {
                    new() { Enemy = s.Grunt, StartTime = 0.5f, SpawnRate = 2f },
                    new() { Enemy = s.Grunt, StartTime = 1f, IsHorde = true, HordeCount = 3 },
                }));
            // Sets the orb magnet radius 30, collect radius 1, magnet speed 25, and a default
            // reward of 1 beside Grunt's own 3.
            var leveling = Asset<LevelingConfigSO>("Leveling", ("_magnetRadius", 30f), ("_collectRadius", 1f), ("_magnetSpeed", 25f), ("_defaultXpReward", 1));
            // Because RunLifecycleHandler uses playerStats.name, this asset's name makes the run's
            // character id PlayerStats in RunStartedSignal and RunFailedSignal.
            var playerStats = Asset<PlayerStatsSO>("PlayerStats", ("CompanionPrefab", CompanionPrefab("PlayerCompanion", Color.white)), ("MaxHealth", 100f));
            // No fields are set on it. The same asset goes both to the tint authoring object and
            // to the scope's _statusTintConfig.
            var tint = Asset<StatusTintConfigSO>("StatusTint");
            s.PlayerAudio = Asset<PlayerAudioConfigSO>("PlayerAudio", ("_hurt", EventReference.Find("event:/Player/Hurt")), ("_dead", EventReference.Find("event:/Player/Dead")));
            // The damage number prefab carries a DamageNumber component. Both curves run over 0 to
            // 1, scale going from 1 to 0.5 and alpha from 1 to 0.
            var numberPrefab = GameObject.CreatePrefab("DamageNumber");
            numberPrefab.AddComponent<DamageNumber>();
            s.DamageNumbers = Asset<DamageNumberConfigSO>("DamageNumbers", ("_numberPrefab", numberPrefab), ("_sourceFont", new Font("LiberationSans")),
                ("_colorGradient", new Gradient()), ("_lifetime", 0.5f), ("_floatSpeed", 2f),
                ("_scaleOverLifetime", AnimationCurve.Linear(0f, 1f, 1f, 0.5f)), ("_alphaOverLifetime", AnimationCurve.Linear(0f, 1f, 1f, 0f)));

            // Chain delivery with ChainRange 8, MaxChains 3 and DamageJumpMultiplier 0.8 on a base
            // damage of 30. It passes no hit sound.
            s.ChainLightning = Spell("ChainLightning", Effect(new EffectBlob { Delivery = DeliveryType.Chain, Target = TargetType.Enemy, ChainRange = 8f,
                MaxChains = 3, DamageJumpMultiplier = 0.8f, Damage = 30f, Statuses = StatusFlags.Damage | StatusFlags.Electrified, ElectrifiedDuration = 2f }), "event:/Spells/ChainBounce");
            // This is the only card with projectile values and a hit sound. At speed 10 for a 1 s
            // lifetime it covers 10 units, with a hit radius of 2.
            s.Fireball = Spell("Fireball", Effect(new EffectBlob { Delivery = DeliveryType.Projectile, Target = TargetType.Enemy, DamageJumpMultiplier = 1f,
                Damage = 60f, Statuses = StatusFlags.Damage | StatusFlags.Burn, BurnDuration = 2f, BurnDamagePerTick = 2f, BurnTickInterval = 0.5f }, speed: 10f, lifetime: 1f, hitRadius: 2f),
                "event:/Spells/FireballCast", "event:/Spells/FireballHit");
            // A persistent area of radius 5 lasting 1.5 s with a 0.5 s tick interval, so three
            // intervals fit in its duration.
            s.PetrolPool = Spell("PetrolPool", Effect(new EffectBlob { Delivery = DeliveryType.PersistentAoe, Target = TargetType.Enemy, Radius = 5f,
                PersistDuration = 1.5f, TickInterval = 0.5f, Damage = 8f, Statuses = StatusFlags.Damage | StatusFlags.Oiled, OiledDuration = 2f }), "event:/Spells/PetrolLoop");
            // Suits cycle through the first four Suit values by index, giving 0,1,2,3,0,1, so each
            // pair of equal ranks differs in suit and each asset name differs.
            var cards = new[] { Rank.Seven, Rank.Seven, Rank.King, Rank.King, Rank.Two, Rank.Nine }
                .Select((r, i) => Asset<PokerCardSO>($"{r}{(Suit)(i % 4)}", ("Rank", r), ("Suit", (Suit)(i % 4)))).ToList();
            // Every PokerCombination value gets one row in each of the two tables below.
            var combos = Enum.GetValues<PokerCombination>();
            // Each combination's multiplier is 1 + 0.25 times its underlying int, so a value of 2
            // gives 1.5. Every ace-count row is set to 0.
            var modifiers = Asset<PokerModifiers>("PokerModifiers",
                ("_entries", Rows<PokerModifiers>("ModifierEntry", combos.Select(c => new (string, object)[] { ("combination", c), ("multiplier", 1.0 + (int)c * 0.25) }))),
                ("_aces", Rows<PokerModifiers>("AcePerComb", combos.Select(c => new (string, object)[] { ("combination", c), ("num", 0) }))),
                ("SumCoeff", 1.0), ("CountPunish", 0.9), ("ScaleCoeff", 0.1));
            // Unlike the other assets, this one is made with CreateInstance and has no name or
            // fields set. The same instance goes to the scope as _inputReader.
            s.Input = ScriptableObject.CreateInstance<InputReader>();
            // Sets 0.25 rather than the config's default of 0.5, so SlowMoService sets
            // Time.timeScale to 0.25 while slow motion is held.
            s.SlowMo = Asset<SlowMoConfigSO>("SlowMo", ("_timeScale", 0.25f));

            // The subscene, baked into the default world (which exists before the scope is built).
            s.World = DefaultWorldInitialization.Initialize("Default World");
            // Grunt is linked to this prefab twice: through its authoring Definition here and
            // through the registry entry below.
            var enemyPrefab = GameObject.CreatePrefab("GruntEnemy");
            enemyPrefab.AddComponent<EnemyAuthoring>().Definition = s.Grunt;
            var orbPrefab = GameObject.CreatePrefab("XpOrb");
            orbPrefab.AddComponent<XpOrbAuthoring>();
            // Collects every authoring object so they can be baked in one call and destroyed
            // afterwards.
            var authoring = new List<GameObject>();
            // The player is added first, because Load takes the first baked entity as the player.
            Component<PlayerAuthoring>("Player", authoring, true, ("_stats", playerStats));
            Component<GameSingletonAuthoring>("GameSingleton", authoring, true, ("_separationGrid", Asset<EnemySeparationGridConfigSO>("SeparationGrid")));
            // Entries is a public member assigned after the component is added. Since the object
            // is created active, any Awake or OnEnable on it runs before Entries is set.
            Component<EnemyPrefabRegistryAuthoring>("EnemyPrefabRegistry", authoring, true).Entries = new[] { new EnemyPrefabMapping { Definition = s.Grunt, EnemyPrefabGO = enemyPrefab } };
            // Receives the leveling config, the orb prefab and an enemy list that holds only
            // Grunt.
            Component<XpRewardRegistryAuthoring>("XpRewardRegistry", authoring, true, ("_levelingConfig", leveling), ("_orbPrefab", orbPrefab), ("_enemies", new[] { s.Grunt }));
            Component<StatusTintConfigAuthoring>("StatusTintConfig", authoring, true, ("_config", tint));
            Component<ProjectileAuthoring>("EnemyProjectile", authoring, true);
            s.Player = Baking.Bake(s.World, authoring.ToArray())[0];
            // Unity Physics' own authoring bakes the player object's collider: a sphere on the player layer.
            s.World.EntityManager.AddComponentData(s.Player, new Unity.Physics.PhysicsCollider { Value = Unity.Physics.SphereCollider.Create(
                new Unity.Physics.SphereGeometry { Radius = 0.5f }, new Unity.Physics.CollisionFilter { BelongsTo = PhysicsLayers.Player, CollidesWith = PhysicsLayers.Projectile | PhysicsLayers.Enemy }, Unity.Physics.Material.Default) });
            // Authoring objects live in the subscene only; at runtime there are just their entities.
            authoring.ForEach(UnityEngine.Object.DestroyImmediate);

            // OpenScene reads these values for each new GameLifetimeScope it places. Each name has
            // to match a field on the scope, or Set throws MissingFieldException.
            s._scopeFields = new (string, object)[]
            {
                ("_enemyDefinitions", new List<EnemyDefinitionSO> { s.Grunt }),
                ("_levelingConfig", leveling),
                ("_milestoneCatalog", Asset<MilestoneCatalogSO>("Milestones")),
                ("_runConfig", Asset<RunConfigSO>("Run")),
                ("_slowMoConfig", s.SlowMo),
                ("_inputReader", s.Input),
                ("_cardAudioConfig", Asset<CardAudioConfigSO>("CardAudio", ("_spellDraw", EventReference.Find("event:/Cards/SpellDraw")),
                    ("_pokerDraw", EventReference.Find("event:/Cards/PokerDraw")), ("_cardPlay", EventReference.Find("event:/Cards/Play")))),
                ("_uiSoundConfig", Asset<UIAudioConfigSO>("UISound")),
                ("_playerAudioConfig", s.PlayerAudio),
                ("_enemyAudioConfig", Asset<EnemyAudioConfigSO>("EnemyAudio")),
                ("_ambientAudioConfig", Asset<AmbientAudioConfigSO>("AmbientAudio")),
                ("_progressionAudioConfig", Asset<ProgressionAudioConfigSO>("ProgressionAudio")),
                ("_musicConfig", Asset<MusicConfigSO>("Music")),
                ("_drawConfig", Asset<DrawConfig>("DrawConfig", ("_pokerDrawInterval", 0.5), ("_spellDrawInterval", 0.5), ("_maxSpell", 3))),
                ("_pokerDeck", Asset<PokerDeck>("PokerDeck", ("_cards", cards))),
                ("_spellDeck", Asset<SpellDeck>("SpellDeck", ("_cards", new List<SpellCardSO> { s.ChainLightning, s.Fireball, s.PetrolPool }))),
                ("_pokerModifiers", modifiers),
                ("_damageNumberConfig", s.DamageNumbers),
                ("_playerStats", playerStats),
                ("_statusTintConfig", tint),
            };
            // This has to come last, because OpenScene reads _scopeFields and Profile, both set
            // above.
            s.OpenScene();
            return s;
        }

        /// <summary>Loads the Game scene into the default world as it stands: places the scene's components, inactive
        /// until the scope (its Awake) has been built, then activates them.</summary>
        public void OpenScene()
        {
            // Tagged MainCamera so Camera.main finds it, and placed 20 units up and 10 back from
            // the origin.
            var camera = new GameObject("Main Camera") { tag = "MainCamera" };
            camera.AddComponent<Camera>();
            camera.transform.position = new Vector3(0f, 20f, -10f);
            // Every scene object goes in here, and each stays inactive until the scope has been
            // built.
            var scene = new List<GameObject>();
            // The spawn system reads the Wave1 profile, and the request bridge below is wired to
            // this initializer.
            var initializer = Component<SpawnSystemInitializer>("SpawnSystem", scene, false, ("_profile", Profile));
            Component<SpawnRequestBridge>("SpawnRequestBridge", scene, false, ("_initializer", initializer));
            Component<DrawManager>("DrawManager", scene, false);
            Component<CardVfxPool>("CardVfxPool", scene, false);
            Component<AnimationBridge>("AnimationBridge", scene, false);
            Component<EnemyEventBroadcastBridge>("EnemyEventBroadcastBridge", scene, false);
            Component<EnemySpawnBridge>("EnemySpawnBridge", scene, false);
            Component<XpCollectionBridge>("XpCollectionBridge", scene, false);
            Component<HUDManager>("HUD", scene, false);
            Component<PauseMenuManager>("PauseMenu", scene, false);
            Component<CardPickManager>("CardPick", scene, false);
            Component<GameOverManager>("GameOver", scene, false);

            // The scope is also created inactive, so all of _scopeFields are set on it before its
            // Awake runs.
            Scope = Component<GameLifetimeScope>("GameLifetimeScope", scene, false, _scopeFields);
            // LifetimeScope runs early (its execution order), so its Awake builds the container before the others wake.
            Scope.gameObject.SetActive(true);
            // Activates the rest in list order. The scope's object, which is already active, is
            // activated again, and that changes nothing.
            foreach (var go in scene) go.SetActive(true);
        }
    }
}
