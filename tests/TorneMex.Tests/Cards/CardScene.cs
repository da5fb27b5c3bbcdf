/*
 * Builds the card side of the game scene for tests. The constructor resets the shared frame loop
 * and sound log, makes the serialized assets and places the scene objects. Start then wires a
 * scope whose Configure reuses the game's own registration methods. Start must run before Get or
 * Bus, since both resolve from the container it sets. The DrawManager object stays inactive until
 * that container exists and is switched on afterwards. PokerCards and Spell make throwaway card
 * assets for the decks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorneMex.Cards.Audio;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Shared;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Logic;
using TorneMex.Cards.Spell.Visuals;
using TorneMex.Core.Events;
using TorneMex.Game.Bridges.Player;
using TorneMex.Game.Bridges.Spell;
using TorneMex.Game.DI;
using UnityEngine;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Tests.Cards
{
    /// <summary>
    /// The card half of the game scene: DrawManager and CardVfxPool placed in it, and a scope that registers them with
    /// GameLifetimeScope's own RegisterPooling/RegisterCards over its serialized assets, plus the bridge and card audio
    /// registrations it makes.
    /// </summary>
    internal sealed class CardScene
    {
        public readonly DrawConfig Config;
        public readonly PokerDeck PokerDeck;
        public readonly SpellDeck SpellDeck;
        public readonly PokerModifiers Modifiers;
        public readonly CardAudioConfigSO Audio;
        public readonly GameObject DrawManagerObject;
        public readonly CardVfxPool VfxPool;
        /// <summary>
        /// Set by Start and null before it.
        /// </summary>
        public IObjectResolver Container;

        public CardScene(double pokerInterval = 1, double spellInterval = 2, int maxPoker = 8, int maxSpell = 3, int perDraw = 3)
        {
            // The frame loop and the played-event log are shared process state, so each scene
            // clears them before building anything.
            FrameRunner.Reset();
            FMODUnity.RuntimeManager.ResetLog();
            Config = ScriptableObject.CreateInstance<DrawConfig>().Set("_pokerDrawInterval", pokerInterval)
                .Set("_spellDrawInterval", spellInterval).Set("_maxPoker", maxPoker).Set("_maxSpell", maxSpell)
                .Set("_cardsPerPokerDraw", perDraw);
            PokerDeck = ScriptableObject.CreateInstance<PokerDeck>();
            SpellDeck = ScriptableObject.CreateInstance<SpellDeck>();
            // Only Pair gets a modifier (2.0). Every combination gets 0 aces, and the three
            // coefficients are 1.
            Modifiers = ScriptableObject.CreateInstance<PokerModifiers>()
                .Set("Modifiers", new Dictionary<PokerCombination, double> { [PokerCombination.Pair] = 2.0 })
                .Set("Aces", Enum.GetValues<PokerCombination>().ToDictionary(c => c, _ => 0))
                .Set("SumCoeff", 1.0).Set("CountPunish", 1.0).Set("ScaleCoeff", 1.0);
            Audio = ScriptableObject.CreateInstance<CardAudioConfigSO>();
            // Each sound goes into the field named with a leading underscore; for example,
            // spellDraw is stored in _spellDraw as event:/spellDraw.
            foreach (string sfx in new[] { "spellDraw", "pokerDraw", "pokerSelect", "pokerDeselect", "cardPlay" })
                Audio.Set("_" + sfx, FMODUnity.EventReference.Find("event:/" + sfx));
            VfxPool = new GameObject("CardVfxPool").AddComponent<CardVfxPool>();
            // Unity runs the scope (execution order -5000) before the scene's other scripts are enabled.
            DrawManagerObject = new GameObject("DrawManager");
            // The object is deactivated before DrawManager is added, so the component sits on an
            // inactive object until Start turns it on after Build.
            DrawManagerObject.SetActive(false);
            DrawManagerObject.AddComponent<DrawManager>();
        }

        public T Get<T>() => Container.Resolve<T>();
        public SignalBus Bus => Get<SignalBus>();

        public CardScene Start()
        {
            var go = new GameObject("GameLifetimeScope");
            // This object is kept inactive so its own Awake never builds a second container; it
            // only carries the four serialized assets that the registration methods read.
            go.SetActive(false);
            var game = go.AddComponent<GameLifetimeScope>().Set("_drawConfig", Config).Set("_pokerDeck", PokerDeck)
                .Set("_spellDeck", SpellDeck).Set("_pokerModifiers", Modifiers);
            // Scope overrides Awake with nothing, so adding it builds nothing. Game and Audio are
            // set first, and Build is called by hand.
            var scope = new GameObject("Scope").AddComponent<Scope>();
            scope.Game = game;
            scope.Audio = Audio;
            scope.Build();
            Container = scope.Container;
            DrawManagerObject.SetActive(true);
            return this;
        }

        /// <summary>
        /// Rank is i % 13 + 1 and suit is i / 13, so count 14 gives ranks 1 to 13 of suit value 0
        /// and then rank 1 of suit value 1.
        /// </summary>
        public static List<PokerCardSO> PokerCards(int count) =>
            Enumerable.Range(0, count).Select(i => TestAssets.Card((Rank)(i % 13 + 1), (Suit)(i / 13))).ToList();

        public static SpellCardSO Spell(string name)
        {
            var spell = ScriptableObject.CreateInstance<SpellCardSO>();
            spell.name = name;
            return spell;
        }

        internal sealed class Scope : LifetimeScope
        {
            public GameLifetimeScope Game;
            public CardAudioConfigSO Audio;

            protected override void Awake() { }

            protected override void Configure(IContainerBuilder builder)
            {
                builder.Register<SignalBus>(Lifetime.Singleton);
                Register("GameLifetimeScopePooling", "RegisterPooling", builder);
                Register("GameLifetimeScopeCards", "RegisterCards", builder);
                builder.RegisterComponentOnNewGameObject<PlayerPositionBridge>(Lifetime.Singleton).As<IPlayerPositionProvider>();
                // This bridge answers to its interfaces and to its own type. Like the position
                // bridge, its GameObject is made when it is first resolved.
                builder.RegisterComponentOnNewGameObject<SpellPersistentAoeEndBridge>(Lifetime.Singleton).AsImplementedInterfaces().AsSelf();
                builder.RegisterInstance(Audio);
                // The audio services answer only to their interfaces, which is how Build finds any
                // entry-point callbacks they implement.
                builder.Register<CardAudioService>(Lifetime.Singleton).AsImplementedInterfaces();
                builder.Register<SpellDeliveryAudioService>(Lifetime.Singleton).AsImplementedInterfaces();
            }

            /// <summary>
            /// Looks up the public static method on the named class in the game assembly and
            /// invokes it with the builder and the GameLifetimeScope. A wrong class or method name
            /// ends in a NullReferenceException.
            /// </summary>
            private void Register(string type, string method, IContainerBuilder builder) =>
                typeof(GameLifetimeScope).Assembly.GetType("TorneMex.Game.DI." + type)
                    .GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, new object[] { builder, Game });
        }
    }
}
