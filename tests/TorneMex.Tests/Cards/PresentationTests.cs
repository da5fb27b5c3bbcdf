/*
 * Drives a CardScene through its signal bus and frame runner to check the presentation side of
 * card play: which FMOD events play, whether they are one-shots, attached or positioned, and when
 * looped events stop. It also covers the VFX pool's reuse of instances, VFX that follow an ECS
 * entity, and the sprite lookup by suit and rank. RuntimeManager.Played records every event in
 * play order, so assertions read it by index. Disposing scene.Container shows services
 * unsubscribing and stopping what they still hold.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FMOD.Studio;
using FMODUnity;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Events;
using TorneMex.Cards.Spell.Visuals;
using TorneMex.ECS.Components.Health;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using UnityEngine;
using Xunit;
using static TorneMex.Tests.Cards.CardScene;

namespace TorneMex.Tests.Cards
{
    public class PresentationTests
    {
        /// <summary>
        /// Event paths in the order the recording RuntimeManager saw them.
        /// </summary>
        private static List<string> Played() => RuntimeManager.Played.Select(e => e.Path).ToList();

        [Fact]
        public void CardSignalsPlayTheirOneShots()
        {
            var scene = new CardScene(pokerInterval: 1, spellInterval: 1, perDraw: 1);
            scene.PokerDeck.Set("_cards", PokerCards(1));
            scene.SpellDeck.Set("_cards", new List<SpellCardSO> { Spell("fire") });
            scene.Start();
            // Four frames of 0.25 advance 1 in total, matching both intervals of 1. Each deck
            // holds one card, so each draws once.
            FrameRunner.Run(4, 0.25f);
            var selection = scene.Get<PokerSelectionService>();
            PokerCardSO card = scene.Get<PokerHand>().Cards[0];
            // Selecting and then clearing the one drawn card plays the select sound and then the
            // deselect sound.
            selection.SetSelection(new[] { card });
            selection.SetSelection(new PokerCardSO[0]);
            // A spell played without poker cards is not cast, but the card-play sound still answers the play.
            scene.Bus.Fire(new SpellCardPlayedSignal(Spell("fire"), new PokerCardSO[0], float3.zero));

            // The two draws come from separate decks and their order is not fixed, so only the set
            // of the first two paths is compared.
            Assert.Equal(new HashSet<string> { "event:/spellDraw", "event:/pokerDraw" }, Played().Take(2).ToHashSet());
            Assert.Equal(new[] { "event:/pokerSelect", "event:/pokerDeselect", "event:/cardPlay" }, Played().Skip(2));
            // Every card sound here is a one-shot at the origin with no attached object.
            Assert.All(RuntimeManager.Played, e => Assert.True(e.OneShot && e.Position == Vector3.zero && e.AttachedTo == null));

            // An unassigned event plays nothing; a disposed service no longer listens.
            RuntimeManager.ResetLog();
            // A default EventReference stands for an unassigned sound, so the following
            // SetSelection must play nothing and must not throw.
            scene.Audio.Set("_pokerSelect", default(EventReference));
            selection.SetSelection(new[] { card });
            // Dispose comes after the selection, so the empty log below shows both the silent
            // unassigned sound and the dropped subscription.
            scene.Container.Dispose();
            scene.Bus.Fire(new SpellCardPlayedSignal(Spell("fire"), new PokerCardSO[0], float3.zero));
            Assert.Empty(RuntimeManager.Played);
        }

        [Fact]
        public void DeliverySoundsFollowTheirTargetAndZoneLoopsLastUntilTheZoneEnds()
        {
            var scene = new CardScene().Start();
            EventReference hit = EventReference.Find("event:/hit"), zone = EventReference.Find("event:/zone");
            var projectile = new GameObject("projectile");
            projectile.transform.position = new Vector3(1, 2, 3);
            // The signal carries both a point (5,0,0) and an object. When the object is present
            // the sound is attached to it, and the point is used only when the object is null.
            scene.Bus.Fire(new SpellSfxOneShotSignal(new Vector3(5, 0, 0), projectile, hit, "Fireball.Projectile"));
            scene.Bus.Fire(new SpellSfxOneShotSignal(new Vector3(5, 0, 0), null, hit, "Fireball.Aoe"));
            Assert.Same(projectile, RuntimeManager.Played[0].AttachedTo);
            Assert.Equal((true, (GameObject)null, new Vector3(5, 0, 0)),
                (RuntimeManager.Played[1].OneShot, RuntimeManager.Played[1].AttachedTo, RuntimeManager.Played[1].Position));

            // Two distinct entities stand for two zones, and the end signal names a zone only by
            // its entity.
            Entity a = new() { Index = 1, Version = 1 }, b = new() { Index = 2, Version = 1 };
            scene.Bus.Fire(new SpellPersistentAoeStartedSignal(a, new Vector3(0, 0, 4), zone, "Petrol.PersistentAoe"));
            scene.Bus.Fire(new SpellPersistentAoeStartedSignal(b, Vector3.zero, zone, "Petrol.PersistentAoe"));
            // The loop instances are kept so their stop state can be read after later signals.
            PlayedEvent loopA = RuntimeManager.Played[2], loopB = RuntimeManager.Played[3];
            Assert.Equal((false, true, false, new Vector3(0, 0, 4)), (loopA.OneShot, loopA.Started, loopA.Stopped, loopA.Position));

            // Its zone's end fades one loop out; a repeated end is ignored.
            scene.Bus.Fire(new SpellPersistentAoeEndedSignal(a));
            scene.Bus.Fire(new SpellPersistentAoeEndedSignal(a));
            // After the first end, loopA must be both stopped with ALLOWFADEOUT and released.
            Assert.Equal((true, STOP_MODE.ALLOWFADEOUT, true), (loopA.Stopped, loopA.StopMode, loopA.Released));
            Assert.False(loopB.Stopped);

            // Disposing the scope cuts the loops still running.
            scene.Container.Dispose();
            // Loops still running at dispose stop with IMMEDIATE rather than fading, and are
            // released.
            Assert.Equal((true, STOP_MODE.IMMEDIATE, true), (loopB.Stopped, loopB.StopMode, loopB.Released));
            // Still four events: neither the repeated end nor the dispose started a new sound.
            Assert.Equal(4, RuntimeManager.Played.Count);
        }

        [Fact]
        public void VfxPoolPlaysAOneShotForItsDurationThenReusesIt()
        {
            var scene = new CardScene().Start();
            GameObject prefab = GameObject.CreatePrefab("burst");
            prefab.AddComponent<ParticleSystem>();

            // The scale is twice the radius relative to the prefab's own size, so radius 1.5 gives
            // 3 on every axis.
            scene.VfxPool.Spawn(prefab, new float3(1, 0, 2), duration: 0.5f, radius: 1.5f);
            // A live instance is parented under the pool's transform.
            Transform vfx = scene.VfxPool.transform.GetChild(0);
            Assert.True(vfx.gameObject.activeSelf);
            Assert.Equal(new Vector3(1, 0, 2), vfx.position);
            Assert.Equal(new Vector3(3, 3, 3), vfx.localScale);
            Assert.True(vfx.GetComponent<ParticleSystem>().isPlaying);

            // Three frames of 0.25 make 0.75, past the 0.5 duration, so the instance is
            // deactivated, its scale is reset to one and it leaves the pool's children.
            FrameRunner.Run(3, 0.25f);
            Assert.False(vfx.gameObject.activeSelf);
            Assert.Equal(Vector3.one, vfx.localScale);
            Assert.Equal(0, scene.VfxPool.transform.childCount);

            // The pooled instance comes back, scaled from its authored size again.
            scene.VfxPool.Spawn(prefab, float3.zero, duration: 0f, radius: 1f);
            Assert.Same(vfx, scene.VfxPool.transform.GetChild(0));
            Assert.Equal(new Vector3(2, 2, 2), vfx.localScale);
        }

        [Fact]
        public void AttachedVfxFollowsItsEntityUntilItDiesOrDespawns()
        {
            var scene = new CardScene().Start();
            // SpawnAttached reads entities through the default injection world, so the test
            // installs a fresh world first.
            var world = World.DefaultGameObjectInjectionWorld = new World("Vfx");
            EntityManager em = world.EntityManager;
            Entity Projectile(float3 at)
            {
                // DeadTag is added but disabled, so the projectile starts alive. Enabling the tag
                // later is what marks it dead.
                Entity e = em.CreateEntity(typeof(LocalTransform), typeof(DeadTag));
                em.SetComponentData(e, LocalTransform.FromPosition(at));
                em.SetComponentEnabled<DeadTag>(e, false);
                return e;
            }
            GameObject prefab = GameObject.CreatePrefab("trail");
            prefab.AddComponent<ProjectileVfxFollower>();

            Entity first = Projectile(new float3(1, 0, 0));
            // The offset is added to the entity's position: (1,0,0) + up = (1,1,0).
            GameObject vfx = scene.VfxPool.SpawnAttached(prefab, first, em, Vector3.up);
            Assert.Equal(new Vector3(1, 1, 0), vfx.transform.position);
            em.SetComponentData(first, LocalTransform.FromPosition(new float3(4, 0, 0)));
            // The follower picks up the moved entity on the next frame, not at the moment the
            // component changes.
            FrameRunner.Step();
            Assert.Equal(new Vector3(4, 1, 0), vfx.transform.position);
            em.SetComponentEnabled<DeadTag>(first, true);
            FrameRunner.Step();
            Assert.False(vfx.activeSelf);

            Entity second = Projectile(float3.zero);
            // The deactivated instance is handed out again for the next entity, this time with no
            // offset.
            Assert.Same(vfx, scene.VfxPool.SpawnAttached(prefab, second, em));
            // A destroyed entity ends the follow the same way a dead one does.
            em.DestroyEntity(second);
            FrameRunner.Step();
            Assert.False(vfx.activeSelf);

            // A prefab without a follower is refused and its instance goes back to the pool.
            GameObject plain = GameObject.CreatePrefab("plain");
            Assert.Throws<InvalidOperationException>(() => scene.VfxPool.SpawnAttached(plain, second, em));
            // No child under the pool shows that the refused instance was not left attached there.
            Assert.Equal(0, scene.VfxPool.transform.childCount);
            // A null prefab returns null instead of throwing.
            Assert.Null(scene.VfxPool.SpawnAttached(null, second, em));
        }

        [Fact]
        public void SpriteRegistryFindsEachCardByItsKey()
        {
            // Starts from a fresh frame loop. The reset destroys live assets, so the sprites are
            // made after it.
            FrameRunner.Reset();
            Sprite seven = new(), ten = new(), queen = new(), ace = new(), king = new();
            // Keys are card_, the lower-case suit, then a two-digit number or a face letter. The
            // hearts two maps to a null sprite, and the spades king appears twice.
            var rows = new (string key, Sprite sprite)[]
            {
                ("card_clubs_07", seven), ("card_diamonds_10", ten), ("card_hearts_Q", queen), ("card_spades_A", ace),
                ("card_hearts_02", null), ("card_spades_K", new Sprite()), ("card_spades_K", king),
            };
            var entries = TorneMex.Example.GameScene.Rows<PokerCardSpriteRegistry>("SpriteEntry", rows.Select(r => new (string, object)[] { ("key", r.key), ("sprite", r.sprite) }));
            // The entries are assigned inside the load callback, before the registry answers any
            // lookup.
            var registry = ScriptableObject.LoadAsset<PokerCardSpriteRegistry>(r => r.Set("_entries", entries));

            Assert.Same(seven, registry.GetSprite(Suit.Clubs, Rank.Seven));
            Assert.Same(ten, registry.GetSprite(Suit.Diamonds, Rank.Ten));
            Assert.Same(queen, registry.GetSprite(Suit.Hearts, Rank.Queen));
            Assert.Same(ace, registry.GetSprite(Suit.Spades, Rank.Ace));
            // The spades king resolves to the later of its two rows.
            Assert.Same(king, registry.GetSprite(Suit.Spades, Rank.King));
            // A row with a null sprite answers null, as does a card with no row at all (the hearts
            // jack).
            Assert.Null(registry.GetSprite(Suit.Hearts, Rank.Two));
            Assert.Null(registry.GetSprite(Suit.Hearts, Rank.Jack));
        }
    }
}
