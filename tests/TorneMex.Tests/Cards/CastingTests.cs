/*
 * Exercises spell casting end to end. Each test gets a new CardScene and a fresh ECS world, into
 * which the constructor bakes the singletons, a player at PlayerAt and two 1000-health enemies,
 * one a unit from the player and one at Aim. After the scope starts, removed-card signals are
 * recorded and the hand holds a pair of sevens and a two. Tests fire SpellCardPlayedSignal,
 * advance frames with FrameRunner, and read enemy health from the world and sounds from the
 * RuntimeManager log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMODUnity;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Poker.Events;
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Events;
using TorneMex.Cards.Spell.Logic;
using TorneMex.Cards.Spell.Visuals;
using TorneMex.Core.Enemies;
using TorneMex.Core.Player;
using TorneMex.ECS.Components.Delivery;
using TorneMex.ECS.Components.Health;
using TorneMex.ECS.Components.Projectile;
using TorneMex.ECS.Components.Status;
using TorneMex.Game.Authoring;
using TorneMex.Game.Enemies.Data;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine;
using Xunit;
using static TorneMex.Tests.TestAssets;

namespace TorneMex.Tests.Cards
{
    public class CastingTests
    {
        /// <summary>
        /// The two points are about 22.4 apart (the square root of 10² + 20²), so a radius-3 area
        /// at one never reaches an enemy at the other.
        /// </summary>
        private static readonly float3 PlayerAt = new(10, 0, 0), Aim = new(0, 0, 20);

        /// <summary>
        /// Draw intervals of 100 keep the DrawManager from dealing during the few frames a test
        /// runs, so the hand holds only the three cards added below.
        /// </summary>
        private readonly CardScene _scene = new(pokerInterval: 100, spellInterval: 100);
        private readonly World _world = DefaultWorldInitialization.Initialize("Game");
        /// <summary>
        /// _a and _b make a pair of sevens; _c is a lone two.
        /// </summary>
        private readonly PokerCardSO _a = Card(Rank.Seven, Suit.Hearts), _b = Card(Rank.Seven, Suit.Spades), _c = Card(Rank.Two, Suit.Clubs);
        private readonly List<PokerCardSO> _removed = new();
        private Entity _nearPlayer, _atAim;

        /// <summary>The game scene's subscene: the singletons, the player, and one enemy by the player and one at the aim point.</summary>
        public CastingTests()
        {
            var singletons = new GameObject("Singletons");
            singletons.AddComponent<GameSingletonAuthoring>().Set("_separationGrid", ScriptableObject.CreateInstance<EnemySeparationGridConfigSO>());
            var player = new GameObject("Player");
            player.transform.position = (Vector3)PlayerAt;
            player.AddComponent<PlayerAuthoring>().Set("_stats", ScriptableObject.CreateInstance<PlayerStatsSO>());
            var stats = ScriptableObject.CreateInstance<EnemyStatsSO>().Set("_maxHealth", 1000f);
            var definition = ScriptableObject.CreateInstance<EnemyDefinitionSO>().Set("_enemyId", "bandit").Set("_stats", stats);
            GameObject Enemy(float3 at)
            {
                var go = new GameObject("Enemy");
                go.transform.position = (Vector3)at;
                go.AddComponent<EnemyAuthoring>().Definition = definition;
                return go;
            }
            // The enemies are read from the third and fourth results, matching their place in the
            // argument list.
            Entity[] baked = Baking.Bake(_world, singletons, player, Enemy(PlayerAt + new float3(1, 0, 0)), Enemy(Aim));
            (_nearPlayer, _atAim) = (baked[2], baked[3]);
            foreach (GameObject go in new[] { singletons, player }) UnityEngine.Object.Destroy(go);

            _scene.Start();
            // The subscription is made before any cast, so _removed lists every card a cast takes
            // out, in order.
            _scene.Bus.Subscribe<PokerCardRemovedSignal>(s => _removed.Add(s.Card));
            foreach (PokerCardSO card in new[] { _a, _b, _c }) _scene.Get<PokerHand>().Add(card);
            FrameRunner.Step();
        }

        private float Health(Entity enemy) => _world.EntityManager.GetComponentData<HealthData>(enemy).Current;

        /// <summary>
        /// Builds an enemy-targeted damage effect with radius 3, a 5-second persistence ticking
        /// every second and a 5-long line. onHit lists the indices, within the same spell, of the
        /// effects started when its projectile hits.
        /// </summary>
        private static SpellEffect Effect(DeliveryType delivery, float damage, params int[] onHit)
        {
            var effect = new SpellEffect().Set("_config", new EffectBlob
            {
                Delivery = delivery, Target = TargetType.Enemy, Statuses = StatusFlags.Damage, Damage = damage, Radius = 3,
                DamageJumpMultiplier = 1, PersistDuration = 5, TickInterval = 1, LineLength = 5,
            });
            effect.OnHitEffectIndices = onHit;
            effect.ProjectileHitRadius = 2;
            effect.ProjectileLifetime = 5;
            return effect;
        }

        private static SpellCardSO Spell(params SpellEffect[] effects) =>
            CardScene.Spell("nova").Set("_effects", effects).Set("_sfxOnPlay", EventReference.Find("event:/nova"));

        /// <summary>
        /// Every play aims at Aim. CastRules fires its line signal directly so it can aim
        /// elsewhere.
        /// </summary>
        private void Play(SpellCardSO spell, params PokerCardSO[] cards) =>
            _scene.Bus.Fire(new SpellCardPlayedSignal(spell, cards, Aim));

        [Fact]
        public void PlayedSpellDiscardsItsPokerCardsAndItsAoeHurtsTheEnemiesAroundThePlayer()
        {
            var selection = _scene.Get<PokerSelectionService>();
            selection.SetSelection(new[] { _a, _b });

            Play(Spell(Effect(DeliveryType.Aoe, 10)), _a, _b);

            Assert.Equal(new[] { _a, _b }, _removed);
            Assert.Equal(new[] { _c }, _scene.Get<PokerHand>().Cards);
            Assert.Equal(2, _scene.PokerDeck.DiscardCount);
            Assert.Empty(selection.Selected);
            // The card's play sound is placed at the player, not at the aim point.
            PlayedEvent nova = RuntimeManager.Played.Single(e => e.Path == "event:/nova");
            Assert.Equal((Vector3)PlayerAt, nova.Position);

            // The area is centred on the player, so only the enemy a unit away is inside radius 3.
            // 10 * 28 is the damage expected for the pair of sevens.
            FrameRunner.Run(4);
            Assert.Equal(1000 - 10 * 28, Health(_nearPlayer));
            Assert.Equal(1000, Health(_atAim));
        }

        [Fact]
        public void CastRules()
        {
            var selection = _scene.Get<PokerSelectionService>();
            selection.SetSelection(new[] { _a, _b });

            // No poker cards: refused, nothing discarded, nothing spawned.
            Play(Spell(Effect(DeliveryType.Aoe, 10)));
            FrameRunner.Run(4);
            Assert.Empty(_removed);
            // The refused cast leaves the two-card selection as it was.
            Assert.Equal(2, selection.Selected.Count);
            Assert.Equal(1000, Health(_nearPlayer));

            // A set that differs from the selection is scored anew; a card no longer held is skipped.
            PokerCardSO gone = Card(Rank.Four, Suit.Hearts);
            // gone was never added to the hand, so only _a and _c come out, and _b stays.
            Play(Spell(Effect(DeliveryType.Aoe, 10)), _a, _c, gone);
            Assert.Equal(new[] { _a, _c }, _removed);
            Assert.Equal(new[] { _b }, _scene.Get<PokerHand>().Cards);
            FrameRunner.Run(4);
            // Health accumulates across the test: this second area takes 10 * 13 from the same
            // enemy.
            Assert.Equal(1000 - 10 * 13, Health(_nearPlayer));

            // A line starts at the player and runs towards the aim point.
            _scene.Bus.Fire(new SpellCardPlayedSignal(Spell(Effect(DeliveryType.Line, 10)), new[] { _b }, new float3(20, 0, 0)));
            FrameRunner.Run(4);
            // Aimed at (20,0,0), the line runs from (10,0,0) along +x. The enemy at (11,0,0) lies
            // 1 unit along its 5-unit length and takes 10 * 7 for the lone seven; the enemy at Aim
            // is off the line.
            Assert.Equal(1000 - 10 * 13 - 10 * 7, Health(_nearPlayer));
            Assert.Equal(1000, Health(_atAim));

            // Without a default world the caster refuses to cast.
            World.DefaultGameObjectInjectionWorld = null;
            Assert.Throws<InvalidOperationException>(() => _scene.Get<SpellCaster>().Cast(Spell(), Aim, 1));
            // The default world is process-wide, so it is put back for the rest of the run.
            World.DefaultGameObjectInjectionWorld = _world;
        }

        [Fact]
        public void ProjectileAndZoneAreMadeAtOnceAndChainedEffectsWaitForTheHit()
        {
            _scene.Get<PokerSelectionService>().SetSelection(new[] { _b });
            // The log is cleared after setup, so the count below holds only sounds from this cast.
            RuntimeManager.ResetLog();
            GameObject vfx = GameObject.CreatePrefab("trail");
            vfx.AddComponent<ProjectileVfxFollower>();
            // Effect 0 is a projectile whose hit starts effect 1, a 100-damage area. Effect 2 is a
            // damage-free persistent zone started at cast.
            SpellCardSO spell = Spell(Effect(DeliveryType.Projectile, 5, 1), Effect(DeliveryType.Aoe, 100), Effect(DeliveryType.PersistentAoe, 0));
            Play(spell.Set("_vfxPrefab", vfx), _b);

            EntityManager em = _world.EntityManager;
            Entity projectile = em.CreateEntityQuery(typeof(SpellProjectileHit)).GetSingletonEntity();
            Assert.Equal(Aim, em.GetComponentData<SpellProjectileHit>(projectile).SpawnOrigin);
            // The lone seven gives a multiplier of 7, which the projectile carries to its hit.
            Assert.Equal(7f, em.GetComponentData<SpellProjectileHit>(projectile).DamageMultiplier);
            // The chained area is held as the projectile's one child rather than spawned now.
            Assert.Equal(1, em.GetBuffer<SpellProjectileChild>(projectile).Length);
            Entity zone = em.CreateEntityQuery(typeof(PersistentAoeDelivery)).GetSingletonEntity();
            Assert.Equal(Aim, em.GetComponentData<PersistentAoeDelivery>(zone).Origin);
            // The chained Aoe made no sound at cast: only the card play, the projectile and the zone loop did.
            Assert.Equal(3, RuntimeManager.Played.Count);
            Assert.False(RuntimeManager.Played.Single(e => !e.OneShot).Stopped);
            // The projectile's sound rides on its trail; the zone plays its visual at its origin.
            Assert.Equal(2, _scene.VfxPool.transform.childCount);
            GameObject trail = RuntimeManager.Played.Single(e => e.OneShot && e.Path == "event:/nova").AttachedTo;
            Assert.Equal((Vector3)Aim, trail.transform.position);
            Assert.NotNull(trail.GetComponent<ProjectileVfxFollower>());

            // The projectile hits the enemy at the aim point and its chained Aoe follows.
            FrameRunner.Run(6);
            // Both the projectile's 5 and the chained area's 100 are scaled by the same 7. The
            // zone deals 0, and the enemy by the player is out of reach of both.
            Assert.Equal(1000 - 5 * 7 - 100 * 7, Health(_atAim));
            Assert.Equal(1000, Health(_nearPlayer));

            // Five one-second frames take the zone past its 5-second PersistDuration. Afterwards
            // its entity is gone and both visuals have left the pool's children.
            FrameRunner.Run(5, 1f);
            Assert.False(em.Exists(zone));
            Assert.Equal(0, _scene.VfxPool.transform.childCount);
        }
    }
}
