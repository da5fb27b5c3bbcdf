/*
 * Tests the F3 debug view that draws each spell delivery's hit volume as gizmos. The constructor
 * bakes a player and two enemies into a fresh world and builds a caster. CastAll fires one spell
 * carrying Aoe, Line, Chain and Projectile effects at a fixed aim point, and the Sphere and Line
 * helpers search Gizmos.Drawn for the shapes each delivery should leave. FrameRunner advances
 * frames between casts and checks. DeliveryDebugStream.IsEnabled is the shared switch that PressF3
 * flips and that the constructor and Dispose set back to off.
 */
using System;
using System.Linq;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Logic;
using TorneMex.Core.Enemies;
using TorneMex.Core.Events;
using TorneMex.Core.Player;
using TorneMex.Debugging.Delivery;
using TorneMex.ECS.Components.Status;
using TorneMex.ECS.Systems.Effects.Delivery;
using TorneMex.Game.Authoring;
using TorneMex.Game.Bridges.Player;
using TorneMex.Game.Enemies.Data;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.InputSystem;
using Xunit;

namespace TorneMex.Tests.Debugging
{
    public class DeliveryGizmoTests : IDisposable
    {
        /// <summary>
        /// The aim is 5 units from the player along (0.6, 0, 0.8). Both enemies sit on the aim's z
        /// line beyond it: the near one is 1 unit past the aim and the far one 2 further, so each
        /// chain hop stays well inside the range of 5.
        /// </summary>
        private static readonly Vector3 PlayerAt = new(10, 0, 0), Aim = new(13, 0, 4), NearEnemy = new(14, 0, 4), FarEnemy = new(16, 0, 4);

        private readonly SpellCaster _caster;

        /// <summary>The game scene's subscene (singletons, player, two enemies past the aim point) and the game's caster; not yet started.</summary>
        public DeliveryGizmoTests()
        {
            // Frame state and the switch are reset before the world is built, so a test that ran
            // earlier in the same process cannot leave drawing on.
            FrameRunner.Reset();
            DeliveryDebugStream.IsEnabled = false;
            World world = DefaultWorldInitialization.Initialize("Game");
            var singletons = new GameObject("Singletons");
            // The singleton and the player get default config assets; only the grid and stats
            // references have to be set for their bakers.
            singletons.AddComponent<GameSingletonAuthoring>().Set("_separationGrid", ScriptableObject.CreateInstance<EnemySeparationGridConfigSO>());
            var player = new GameObject("Player");
            player.transform.position = PlayerAt;
            player.AddComponent<PlayerAuthoring>().Set("_stats", ScriptableObject.CreateInstance<PlayerStatsSO>());
            var stats = ScriptableObject.CreateInstance<EnemyStatsSO>().Set("_maxHealth", 1000f);
            var definition = ScriptableObject.CreateInstance<EnemyDefinitionSO>().Set("_enemyId", "bandit").Set("_stats", stats);
            // Every enemy shares one definition with 1000 max health; only the position differs.
            GameObject Enemy(Vector3 at)
            {
                var go = new GameObject("Enemy");
                go.transform.position = at;
                go.AddComponent<EnemyAuthoring>().Definition = definition;
                return go;
            }
            Baking.Bake(world, singletons, player, Enemy(NearEnemy), Enemy(FarEnemy));
            // The baked entities stay in the world after these objects are destroyed; the enemy
            // objects are left in place.
            foreach (GameObject go in new[] { singletons, player }) UnityEngine.Object.Destroy(go);
            _caster = new SpellCaster(new GameObject("Bridge").AddComponent<PlayerPositionBridge>(), new SignalBus());
        }

        /// <summary>
        /// The switch is turned off again so the next test starts with drawing disabled.
        /// </summary>
        public void Dispose() => DeliveryDebugStream.IsEnabled = false;

        /// <summary>
        /// One frame runs while the key is held so the toggle sees the press; the release needs no
        /// frame of its own.
        /// </summary>
        private static void PressF3()
        {
            Keyboard.current.Press(Key.F3);
            FrameRunner.Step();
            Keyboard.current.Release(Key.F3);
        }

        /// <summary>
        /// All four deliveries share one config and differ only in delivery type. Each reads its
        /// own fields: Radius 3 is the Aoe sphere and the Line's half width, LineLength 6 is the
        /// Line's reach, and ChainRange 5 with MaxChains 3 bound the chain hops.
        /// </summary>
        private static SpellEffect Effect(DeliveryType delivery) => new SpellEffect().Set("_config", new EffectBlob
        {
            Delivery = delivery, Target = TargetType.Enemy, Radius = 3, LineLength = 6, ChainRange = 5, MaxChains = 3,
            DamageJumpMultiplier = 1,
        });

        private void CastAll()
        {
            // Only the projectile needs extra values. Max distance 8 sets the ray length, hit
            // radius 0.5 the sphere at its tip, and lifetime 1 how long it stays drawn.
            SpellEffect projectile = Effect(DeliveryType.Projectile);
            projectile.ProjectileMaxDistance = 8;
            projectile.ProjectileHitRadius = 0.5f;
            projectile.ProjectileLifetime = 1;
            var spell = ScriptableObject.CreateInstance<SpellCardSO>()
                .Set("_effects", new[] { Effect(DeliveryType.Aoe), Effect(DeliveryType.Line), Effect(DeliveryType.Chain), projectile });
            _caster.Cast(spell, (float3)Aim, 1);
        }

        /// <summary>
        /// The 1e-3 tolerance absorbs float error from the direction normalisation and the offsets.
        /// </summary>
        private static bool Near(Vector3 a, Vector3 b) => (a - b).magnitude < 1e-3f;
        /// <summary>
        /// A sphere matches only on kind, centre and radius together, so an Aoe sphere cannot pass
        /// for the projectile's tip sphere.
        /// </summary>
        private static bool Sphere(Vector3 at, float radius) =>
            Gizmos.Drawn.Any(s => s.Kind == GizmoKind.WireSphere && Near(s.From, at) && Math.Abs(s.Radius - radius) < 1e-3f);
        private static bool Line(Vector3 from, Vector3 to) =>
            Gizmos.Drawn.Any(s => s.Kind == GizmoKind.Line && Near(s.From, from) && Near(s.To, to));

        // Line: player toward the aim (0.6, 0, 0.8) over 6 with half width 3; chain: aim -> near -> far enemy;
        // projectile: made at the aim with no direction, so its ray runs +Z over its max distance, capped by its hit radius.
        private static bool AoeDrawn => Sphere(PlayerAt, 3);
        /// <summary>
        /// The centre line runs 6 along (0.6, 0, 0.8): (10 + 3.6, 0, 0 + 4.8). One edge is shifted
        /// by the half width 3 along the perpendicular (0.8, 0, -0.6), that is by (2.4, 0, -1.8),
        /// giving (12.4, 0, -1.8) to (16, 0, 3).
        /// </summary>
        private static bool LineDrawn => Line(PlayerAt, new Vector3(13.6f, 0, 4.8f)) && Line(new Vector3(12.4f, 0, -1.8f), new Vector3(16, 0, 3));
        private static bool ChainDrawn => Line(Aim, NearEnemy) && Line(NearEnemy, FarEnemy);
        /// <summary>
        /// The ray ends 8 units along +Z from the aim, and the 0.5 sphere sits on that end point.
        /// </summary>
        private static bool ProjectileDrawn => Line(Aim, Aim + new Vector3(0, 0, 8)) && Sphere(Aim + new Vector3(0, 0, 8), 0.5f);

        [Fact]
        public void ShortcutShowsEachCastsHitVolumeUntilItsDurationEnds()
        {
            PressF3();
            Assert.True(DeliveryDebugStream.IsEnabled);

            CastAll();
            // Three frames give the cast time to reach the gizmo list.
            FrameRunner.Run(3);
            Assert.True(AoeDrawn);
            Assert.True(LineDrawn);
            Assert.True(ChainDrawn);
            Assert.True(ProjectileDrawn);
            // The ten shapes are 1 Aoe sphere, 5 Line shapes (the two checked above among them), 2
            // chain segments and the projectile's ray plus sphere.
            Assert.Equal(1 + 5 + 2 + 2, Gizmos.Drawn.Count);

            // Line lasts 0.25 s, chain hops 0.5 s, the projectile its lifetime (1 s), the Aoe 2 s.
            FrameRunner.Run(15);
            // At 60 frames a second, 3 + 15 = 18 frames is 0.3 s, just past the Line's 0.25 s.
            Assert.False(LineDrawn);
            Assert.True(ChainDrawn && ProjectileDrawn && AoeDrawn);
            FrameRunner.Run(27);
            // The total is now 45 frames, 0.75 s, past the chain's 0.5 s.
            Assert.False(ChainDrawn);
            Assert.True(ProjectileDrawn && AoeDrawn);
            FrameRunner.Run(25);
            // The total is now 70 frames, about 1.17 s, past the projectile's 1 s lifetime.
            Assert.False(ProjectileDrawn);
            Assert.True(AoeDrawn);
            FrameRunner.Run(55);
            // The total is now 125 frames, about 2.08 s, past the Aoe's 2 s, so the list is empty.
            Assert.Empty(Gizmos.Drawn);
        }

        [Fact]
        public void ToggleRules()
        {
            // A component placed in the scene is the one gizmo object; the game's auto-spawn adds no second.
            var placed = new GameObject("Gizmos").AddComponent<DeliveryDebugGizmos>();
            // One frame lets the game's auto-spawn run before the objects are counted.
            FrameRunner.Step();
            // Inactive objects are included in the search, so a hidden second instance would also
            // fail the check.
            Assert.Equal(new[] { placed }, UnityEngine.Object.FindObjectsByType<DeliveryDebugGizmos>(FindObjectsInactive.Include, FindObjectsSortMode.None));

            // Casts while drawing is off are dropped, not kept for later.
            CastAll();
            FrameRunner.Run(3);
            PressF3();
            FrameRunner.Run(3);
            // These casts were made while the switch was off, so enabling it afterwards shows
            // nothing.
            Assert.Empty(Gizmos.Drawn);

            // Turning off hides and clears: turned back on, the earlier volumes do not return.
            CastAll();
            FrameRunner.Run(3);
            // Only the Aoe and the chain are checked here; they last longest, so both are
            // certainly still drawn three frames on.
            Assert.True(AoeDrawn && ChainDrawn);
            PressF3();
            Assert.False(DeliveryDebugStream.IsEnabled);
            // The list is already empty right after the toggle, with no further frame run.
            Assert.Empty(Gizmos.Drawn);
            PressF3();
            FrameRunner.Run(3);
            // After it is enabled again and frames run, the cleared volumes are not redrawn.
            Assert.Empty(Gizmos.Drawn);
        }
    }
}
