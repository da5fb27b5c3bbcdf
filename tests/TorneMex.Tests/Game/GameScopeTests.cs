/*
 * Integration tests that load the example Game scene through GameKit and drive it with
 * FrameRunner. They check the wiring from the VContainer scope through the ECS world to bridges,
 * companions, audio, telemetry, slow motion and saving. xUnit builds a new instance per test and
 * calls Dispose after it, so each test starts from Load with a fresh data folder and ends with
 * Unload. Most tests first run about 70 frames so a wave of enemies is on the field, then queue
 * damage with GameKit.Damage and step a few frames for the systems to react. GameAnalytics entries
 * accumulate across tests, so tests skip those recorded before they act.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using FMODUnity;
using GameAnalyticsSDK;
using TMPro;
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Shared;
using TorneMex.Cards.Spell.Events;
using TorneMex.Cards.Spell.Logic;
using TorneMex.Core.Interfaces;
using TorneMex.Core.Save.Modules;
using TorneMex.Core.Save.Services;
using TorneMex.Core.Telemetry;
using TorneMex.ECS.Components.Animation;
using TorneMex.ECS.Components.Enemy;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Movement;
using TorneMex.ECS.Components.Player;
using TorneMex.ECS.Components.Status;
using TorneMex.Game.Animation;
using TorneMex.Game.Bridges.Damage;
using TorneMex.Game.Bridges.Enemy;
using TorneMex.Game.Damage;
using TorneMex.Game.Enemies.Events;
using TorneMex.Game.Run.Events;
using TorneMex.Game.Run.Services;
using TorneMex.Game.SlowMo;
using TorneMex.Game.SlowMo.Events;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;
using static TorneMex.Tests.Game.GameKit;

namespace TorneMex.Tests.Game
{
    public class GameScopeTests : IDisposable
    {
        /// <summary>
        /// Runs after every test, failed ones included, so the next Load starts clean.
        /// </summary>
        public void Dispose() => Unload();

        [Fact]
        public void ScopeComposesAndRunsFrames()
        {
            var s = Load();
            // 120 frames let every entry point start and several frames run before the checks.
            FrameRunner.Run(120);

            Type[] services =
            {
                typeof(IEnemySpawner), typeof(IPlayerHealth), typeof(IPlayerPositionProvider), typeof(SpellCaster), typeof(PokerSelectionService),
                typeof(ITelemetryService), typeof(RunXPService), typeof(SlowMoService), typeof(IAnimationCompanionFactory), typeof(AnimationBridge),
                typeof(ISaveService), typeof(DamageNumberBridge), typeof(DrawManager), typeof(TorneMex.UI.Audio.UIAudioService),
            };
            // Every listed service type must resolve from the scope's container.
            Assert.All(services, t => Assert.NotNull(s.Scope.Container.Resolve(t)));
            // The scene's DrawManager was injected before it woke: both hands have been dealt.
            Assert.NotEmpty(s.Resolve<PokerHand>().Cards);
            Assert.NotEmpty(s.Resolve<SpellHand>().Cards);
            // The player position is read from the ECS singleton, not the fallback.
            Assert.Equal(float3.zero, s.Resolve<IPlayerPositionProvider>().GetPosition(new float3(9f)));
            // Any error or exception logged during startup or those frames fails the test.
            Assert.DoesNotContain(Debug.Logs, l => l.type is LogType.Error or LogType.Exception);
        }

        [Fact]
        public void EnemyWavesSpawnScaledWithCompanionsThatFollowTheirEntity()
        {
            var s = Load();
            var em = s.Em();
            // By frame 70 a wave of enemies is on the field.
            FrameRunner.Run(70);

            Entity[] enemies = s.Enemies();
            Assert.NotEmpty(enemies);
            foreach (Entity e in enemies)
            {
                // Base scaling (1.5, 1, 1.25) composed with the curve (just above 1 at ~1 s).
                Assert.InRange(em.GetComponentData<HealthData>(e).Max, 45.01f, 49f);
                // As with health, each lower bound sits just over the base-scaled value, so the
                // curve must have raised it.
                Assert.InRange(em.GetComponentData<MoveSpeedData>(e).BaseSpeed, 2.001f, 2.2f);
                Assert.InRange(em.GetComponentData<EnemyStatsData>(e).ContactDamage, 5.001f, 5.5f);
                // A disabled PendingCompanionAttach shows the entity's companion has been
                // attached.
                Assert.False(em.IsComponentEnabled<PendingCompanionAttach>(e));
            }

            AnimationCompanion[] Grunts() => Live<AnimationCompanion>().Where(c => c.name.StartsWith("Grunt")).ToArray();
            // A companion is matched to its entity by exact position, because it follows the
            // entity's LocalToWorld.
            AnimationCompanion CompanionOf(Entity e) => Grunts().Single(c => c.transform.position == (Vector3)em.GetComponentData<LocalToWorld>(e).Position);
            Assert.Equal(enemies.Length, Grunts().Length);
            Entity first = enemies[0];
            var animator = CompanionOf(first).GetComponent<Animator>();
            // The companion's animator carries the entity's Speed01.
            Assert.Equal(em.GetComponentData<AnimationStateData>(first).Speed01, animator.GetFloat(Animator.StringToHash("Speed01")));

            em.SetComponentEnabled<OiledTag>(first, true);
            em.SetComponentData(first, new OiledState { RemainingDuration = 5f });
            FrameRunner.Step();
            var block = new MaterialPropertyBlock();
            CompanionOf(first).GetComponent<MeshRenderer>().GetPropertyBlock(block);
            Vector4 tinted = block.GetVector(Shader.PropertyToID("_BaseColor"));
            // Checks the red channel of the tint: enemy base colour times the oiled factor, both
            // in linear space, to 4 places.
            Assert.Equal(new Color(0.8f, 0.3f, 0.3f).linear.r * new Color(0.55f, 0.55f, 0.55f).linear.r, tinted.x, 4);

            // A dead enemy's companion goes back to the pool.
            AnimationCompanion companion = CompanionOf(first);
            s.Damage(first, 1000f);
            FrameRunner.Run(3);
            // Within three frames the enemy is gone and its companion deactivated; the count check
            // shows companions still match live enemies.
            Assert.False(em.Exists(first) || companion.gameObject.activeSelf);
            Assert.Equal(s.Enemies().Length, Grunts().Length);

            // Spawns without scaling keep the baked stats; the player got its own companion.
            var spawner = s.Resolve<IEnemySpawner>();
            // Spawns straight through IEnemySpawner, with no wave scaling.
            spawner.Spawn(s.Grunt, new Vector3(3f, 0f, 3f));
            FrameRunner.Run(2);
            Assert.Contains(s.Enemies(), e => em.GetComponentData<HealthData>(e).Max == 30f);
            Assert.Equal(s.Enemies().Length, spawner.GetAliveEnemyCount());
            // Exactly one player companion is live.
            Assert.Single(Live<AnimationCompanion>(), c => c.name.StartsWith("PlayerCompanion"));
        }

        [Fact]
        public void DamageNumbersRiseFadeAndReturnToThePool()
        {
            var s = Load();
            FrameRunner.Run(70);
            Entity enemy = s.Enemies()[0];

            s.Damage(enemy, 12.4f);
            FrameRunner.Step();
            DamageNumber label = Assert.Single(Live<DamageNumber>());
            var text = label.GetComponent<TextMeshPro>();
            Vector3 at = (Vector3)s.Em().GetComponentData<LocalTransform>(enemy).Position;
            // 12.4 shows as the whole number 12.
            Assert.Equal("12", text.text);
            // The label appears 1 to 1.1 above the enemy and within 0.6 of it across the ground.
            Assert.InRange(label.transform.position.y - at.y, 1f, 1.1f);
            Assert.InRange(new Vector2(label.transform.position.x - at.x, label.transform.position.z - at.z).magnitude, 0f, 0.6f);

            float y = label.transform.position.y, alpha = text.color.a;
            FrameRunner.Run(10);
            // Ten frames later it has risen and faded.
            Assert.True(label.transform.position.y > y && text.color.a < alpha);
            FrameRunner.Run(25);
            // After 35 frames in all, it has left the scene.
            Assert.Empty(Live<DamageNumber>());

            s.Damage(enemy, 3f);
            FrameRunner.Step();
            // The next number reuses the same label object from the pool.
            Assert.Same(label, Assert.Single(Live<DamageNumber>()));
        }

        [Fact]
        public void PlayerHurtAndDeathSoundsFollowItsHealth()
        {
            var s = Load();
            FrameRunner.Run(5);
            Entity player = s.All<PlayerTag>().Single();

            s.Damage(player, 10f);
            FrameRunner.Run(2);
            s.Em().GetBuffer<PendingHeal>(player).Add(new PendingHeal { Amount = 5f });
            FrameRunner.Run(2);
            // One hurt sound for the 10 damage; the heal adds none.
            Assert.Single(Played("event:/Player/Hurt"));

            s.Damage(player, 500f);
            FrameRunner.Run(5);
            Assert.Single(Played("event:/Player/Hurt"));
            // The killing blow plays the death sound and no second hurt sound.
            Assert.Single(Played("event:/Player/Dead"));
        }

        [Fact]
        public void PlayerHealthEventsStillArriveWhenTheGameSceneIsLoadedAgain()
        {
            var s = Load();
            FrameRunner.Run(5);
            // SceneLoader's single-mode load: the scene's objects go at the end of the frame, the world stays.
            UnityEngine.SceneManagement.SceneManager.LoadScene("Game");
            FrameRunner.Step();
            s.OpenScene();
            var changes = new List<float>();
            // The health service is resolved only after the reload, and its event must still
            // report the damage below.
            s.Resolve<IPlayerHealth>().OnHealthChanged += (current, _) => changes.Add(current);

            s.Damage(s.Player, 10f);
            FrameRunner.Run(2);
            // 100 − 10.
            Assert.Equal(90f, changes.Last());
            Assert.DoesNotContain(Debug.Logs, l => l.type is LogType.Error or LogType.Exception);
        }

        [Fact]
        public void EnemyDeathsAreBroadcastAndSignalsBecomeTelemetry()
        {
            var s = Load();
            FrameRunner.Run(70);
            var died = new List<string>();
            s.Bus.Subscribe<EnemyDiedSignal>(d => died.Add(d.EnemyId));
            int before = GameAnalytics.Recorded.Count;

            s.Damage(s.Enemies()[0], 1000f);
            FrameRunner.Run(5);
            // The enemy's id from its death event reaches the bus once.
            Assert.Equal(new[] { "grunt" }, died);
            // The death buffer is empty after being handled.
            Assert.Equal(0, s.Em().GetBuffer<PendingEnemyDeathEvent>(s.All<PendingEnemyDeathEvent>().Single()).Length);

            // Nothing in the game completes a run yet; the signal is fired as its sender would.
            s.Bus.Fire(new RunCompletedSignal("gunslinger", 120));
            // Each signal leaves one analytics entry, in firing order.
            Assert.Equal(new[] { "Design Combat:EnemyKilled:grunt", "Progression Complete Run:gunslinger score 120" },
                GameAnalytics.Recorded.Skip(before).Select(e => e.ToString()));
        }

        [Fact]
        public void TheRunStartsWithTheScopeAndFailsOnceWhenThePlayerDies()
        {
            int before = GameAnalytics.Recorded.Count;
            var s = Load();
            FrameRunner.Run(70);
            s.Damage(s.Enemies()[0], 1000f);
            FrameRunner.Run(30);
            s.Damage(s.Player, 500f);
            FrameRunner.Run(5);
            s.Damage(s.Player, 500f);
            FrameRunner.Run(5);

            string[] run = GameAnalytics.Recorded.Skip(before).Select(e => e.ToString()).Where(e => e.Contains("Run")).ToArray();
            // The first two Run entries are the start and a single fail, though the player is hit
            // for 500 twice. The reason's 1.68 is 101 frames at about 1/60 s each.
            Assert.Equal(new[] { "Progression Start Run:PlayerStats", "Progression Fail Run:PlayerStats score 3" }, run[..2]);
            // The reason, with the seconds from the scope's start to the death (101 frames).
            Assert.StartsWith("Design Run:Failed:Killed = 1.68", Assert.Single(run[2..]));
        }

        [Fact]
        public void XpOfKilledEnemiesIsCollectedOnce()
        {
            var s = Load();
            FrameRunner.Run(70);
            s.Damage(s.Enemies()[0], 1000f);
            FrameRunner.Run(30);
            // One grunt kill gives 3 XP once its orb is collected.
            Assert.Equal(3, s.Resolve<RunXPService>().TotalXp);
            FrameRunner.Run(30);
            // Another 30 frames add nothing, so the orb is not counted twice.
            Assert.Equal(3, s.Resolve<RunXPService>().TotalXp);
        }

        [Fact]
        public void SpellBridgesPlayHitSoundsAndEndZoneLoops()
        {
            var s = Load();
            FrameRunner.Run(90);
            // Aimed, as the HUD does, at a live enemy.
            Vector3 Play(TorneMex.Cards.Spell.Data.SpellCardSO card)
            {
                // Each play aims at the first live enemy at that moment.
                float3 aim = s.Em().GetComponentData<LocalTransform>(s.Enemies()[0]).Position;
                // The first two poker cards go with the signal as the played hand.
                s.Bus.Fire(new SpellCardPlayedSignal(card, s.Resolve<PokerHand>().Cards.Take(2).ToArray(), aim));
                return aim;
            }
            var ended = new List<Entity>();
            s.Bus.Subscribe<SpellPersistentAoeEndedSignal>(e => ended.Add(e.Zone));

            Vector3 aim = Play(s.ChainLightning);
            FrameRunner.Run(3);
            var bounces = Played("event:/Spells/ChainBounce");
            // Chain lightning plays one to three bounce sounds, all one-shots, the first within 8
            // of the aim.
            Assert.InRange(bounces.Count, 1, 3);
            Assert.True(bounces.All(b => b.OneShot) && (bounces[0].Position - aim).magnitude < 8f);

            aim = Play(s.Fireball);
            FrameRunner.Run(3);
            // A single fireball hit sound lands within 2.1 of the aim.
            Assert.True((Assert.Single(Played("event:/Spells/FireballHit")).Position - aim).magnitude <= 2.1f);

            Play(s.PetrolPool);
            FrameRunner.Run(3);
            PlayedEvent loop = Assert.Single(Played("event:/Spells/PetrolLoop"));
            // The petrol pool starts a looping sound that keeps running while the zone lasts.
            Assert.True(loop.Started && !loop.Stopped);
            FrameRunner.Run(90);
            // After 90 more frames the zone has ended: its loop is stopped and released, and the
            // one ended signal names a zone entity that no longer exists.
            Assert.True(loop.Stopped && loop.Released);
            Assert.False(s.Em().Exists(Assert.Single(ended)));
        }

        [Fact]
        public void SlowMoHeldThroughInputScalesTimeUntilReleased()
        {
            var s = Load();
            int on = 0, off = 0, before = GameAnalytics.Recorded.Count;
            s.Bus.Subscribe<SlowMoActivatedSignal>(_ => on++);
            s.Bus.Subscribe<SlowMoDeactivatedSignal>(_ => off++);
            var keys = new InputSystem_Actions();

            keys.Player.SlowMo.Press();
            FrameRunner.Step(0.1f);
            // Holding slow motion sets the time scale to 0.25 and fires one activation signal.
            Assert.Equal((1, 0, 0.25f), (on, off, Time.timeScale));

            keys.Player.SlowMo.Release();
            FrameRunner.Step(0.1f);
            // Releasing restores 1 and fires one deactivation signal.
            Assert.Equal((1, 1, 1f), (on, off, Time.timeScale));
            Assert.Equal(new[] { "Design SlowMo:Activated", "Design SlowMo:Deactivated" }, GameAnalytics.Recorded.Skip(before).Select(e => e.ToString()));
        }

        [Fact]
        public void GameScopeLoadsTheSaveOnStartAndAutosavesEvery60sOfUnscaledTime()
        {
            string data = NewDataFolder(), file = Path.Combine(data, "saves", "default.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // A version 3 save with one meta_currency module holding 42 gold.
            File.WriteAllText(file, "{\"version\":3,\"modules\":[{\"id\":\"meta_currency\",\"version\":1,\"data\":{\"Gold\":42}}]}");
            var s = Load(data);
            // The module was filled from the file when the scope started.
            Assert.Equal(42, s.Resolve<MetaCurrencyModule>().Gold);

            // Paused game (time scale 0): autosave still comes after 60 s of real time.
            File.Delete(file);
            // Scaled time is stopped, so only unscaled time can bring the autosave.
            Time.timeScale = 0f;
            FrameRunner.Run(59, 1f);
            // 59 s is short of the 60 s interval.
            Assert.False(File.Exists(file));
            // 61 s in total passes it.
            FrameRunner.Run(2, 1f);
            // The autosave writes off the main thread.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => File.Exists(file), 5000));
            // The written save keeps the loaded gold, in indented JSON.
            Assert.Contains("\"Gold\": 42", File.ReadAllText(file));
        }

        [Fact]
        public void AnUnreadableSaveIsLoggedAndTheOtherEntryPointsStillStart()
        {
            string data = NewDataFolder(), file = Path.Combine(data, "saves", "default.json");
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            // Both the save and its .bak hold a JSON array where the save format has an object, so
            // neither can be read.
            File.WriteAllText(file, "[]");
            File.WriteAllText(file + ".bak", "[]");
            Load(data);
            // The failed load is logged as an exception and not thrown out of startup.
            Assert.Contains(Debug.Logs, l => l.type == LogType.Exception);

            new InputSystem_Actions().Player.SlowMo.Press();
            FrameRunner.Step();
            // Slow motion, started by another entry point, still works.
            Assert.Equal(0.25f, Time.timeScale);
        }

        [Fact]
        public void DestroyingTheScopeDisposesWhatItStarted()
        {
            var s = Load();
            FrameRunner.Run(70);
            int died = 0;
            s.Bus.Subscribe<EnemyDiedSignal>(_ => died++);

            UnityEngine.Object.Destroy(s.Scope.gameObject);
            // Unity destroys the object at the end of the frame, so one step completes it.
            FrameRunner.Step();
            s.Damage(s.Enemies()[0], 1000f);
            FrameRunner.Run(3);
            new InputSystem_Actions().Player.SlowMo.Press();
            // No EnemyDiedSignal reaches the subscriber, and slow-motion input leaves the time
            // scale at 1.
            Assert.Equal((0, 1f), (died, Time.timeScale));
        }

        [Fact]
        public void DamageNumberBridgeFailsAtStartWithoutLabelPrefabOrCamera()
        {
            // Only the frame loop is reset here; no scene is loaded.
            FrameRunner.Reset();
            // This first prefab has no DamageNumber component.
            var config = ScriptableObject.CreateInstance<DamageNumberConfigSO>().Set("_numberPrefab", GameObject.CreatePrefab("Plain"));
            var bridge = new GameObject().AddComponent<DamageNumberBridge>();
            bridge.Construct(new TorneMex.Core.Pooling.PrefabPool(), config);
            // Start is called through IStartable, as the container would call it.
            var start = () => ((VContainer.Unity.IStartable)bridge).Start();

            Assert.Contains("missing DamageNumber", Assert.Throws<InvalidOperationException>(start).Message);
            var prefab = GameObject.CreatePrefab("Label");
            prefab.AddComponent<DamageNumber>();
            config.Set("_numberPrefab", prefab);
            // With a valid prefab, Start then fails on the missing MainCamera.
            Assert.Contains("MainCamera", Assert.Throws<InvalidOperationException>(start).Message);
        }
    }
}
