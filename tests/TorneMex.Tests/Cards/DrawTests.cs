/*
 * Checks card dealing and recycling. The first two tests build a CardScene with chosen intervals
 * and limits, fill its decks with generated cards, start it, and step the shared clock in
 * quarter-second frames so each tick can be pinned to a time. The third works on a PokerDeck
 * alone, seeding Unity's random generator so its shuffle repeats. DrawCount is the draw pile still
 * left, and DiscardCount is the discard pile.
 */
using System.Collections.Generic;
using System.Linq;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Events;
using TorneMex.Cards.Poker.Logic;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Events;
using TorneMex.Cards.Spell.Logic;
using UnityEngine;
using Xunit;
using static TorneMex.Tests.Cards.CardScene;

namespace TorneMex.Tests.Cards
{
    public class DrawTests
    {
        [Fact]
        public void DrawManagerDealsEachIntervalUpToTheHandLimits()
        {
            // Poker ticks fall at 1, 2, 3 and 4 seconds and spell ticks at 2 and 4, fed by six
            // poker cards and two spells.
            var scene = new CardScene(pokerInterval: 1, spellInterval: 2, maxPoker: 4, maxSpell: 1, perDraw: 3);
            scene.PokerDeck.Set("_cards", PokerCards(6));
            scene.SpellDeck.Set("_cards", new List<SpellCardSO> { Spell("fire"), Spell("ice") });
            scene.Start();
            var pokerDrawn = new List<PokerCardSO>();
            var spellsDrawn = new List<SpellCardSO>();
            scene.Bus.Subscribe<PokerCardDrawnSignal>(s => pokerDrawn.Add(s.Card));
            scene.Bus.Subscribe<SpellCardDrawnSignal>(s => spellsDrawn.Add(s.SpellCard));
            var poker = scene.Get<PokerHand>();
            var spells = scene.Get<SpellHand>();

            // Three quarter-second frames reach 0.75 s, still before the first poker tick.
            FrameRunner.Run(3, 0.25f);
            Assert.Empty(poker.Cards);

            // The fourth frame reaches 1 s: three cards are dealt, in the order their signals
            // fired, and the deck keeps 6 − 3 = 3.
            FrameRunner.Step(0.25f);
            Assert.Equal(3, poker.Cards.Count);
            Assert.Equal(pokerDrawn, poker.Cards);
            Assert.Equal(3, scene.PokerDeck.DrawCount);
            Assert.Empty(spells.Cards);

            // The second poker tick stops at the hand limit; the first spell arrives.
            FrameRunner.Run(4, 0.25f);
            // At 2 s the hand holds 3 of its 4, so only one card is dealt and the deck drops to 2.
            Assert.Equal(4, poker.Cards.Count);
            Assert.Equal(2, scene.PokerDeck.DrawCount);
            Assert.Equal(spellsDrawn, spells.Cards);
            Assert.Single(spells.Cards);

            // Full hands take nothing from their decks.
            FrameRunner.Run(8, 0.25f);
            Assert.Equal(4, poker.Cards.Count);
            Assert.Equal(2, scene.PokerDeck.DrawCount);
            Assert.Single(spells.Cards);
            // One of the two spells is still in the deck after the 4 s spell tick found the hand
            // full.
            Assert.Equal(1, scene.SpellDeck.DrawCount);
            // Add refuses a card once the hand is at its limit of 4.
            Assert.False(poker.Add(PokerCards(1)[0]));
            Assert.False(poker.Remove(PokerCards(1)[0]));
        }

        [Fact]
        public void DiscardedAndAddedCardsReturnToTheirDecksUntilTheManagerIsDisabled()
        {
            // With the default limits of 8 poker cards and 3 spells, both poker cards are dealt at
            // the 1 s tick. The 3 s spell tick only comes after the manager is disabled.
            var scene = new CardScene(pokerInterval: 1, spellInterval: 3, perDraw: 2);
            scene.PokerDeck.Set("_cards", PokerCards(2));
            scene.SpellDeck.Set("_cards", new List<SpellCardSO> { Spell("fire") });
            scene.Start();
            var hand = scene.Get<PokerHand>();
            FrameRunner.Run(4, 0.25f);
            Assert.Equal(0, scene.PokerDeck.DrawCount);

            PokerCardSO played = hand.Cards[0];
            hand.Remove(played);
            // Removing a card from the hand leaves the deck alone; the discard signal is what puts
            // it on the discard pile.
            scene.Bus.Fire(new PokerCardDiscardedSignal(played));
            Assert.Equal(1, scene.PokerDeck.DiscardCount);
            // The next tick finds the draw pile empty and reshuffles the discard pile into it.
            FrameRunner.Run(4, 0.25f);
            // The 2 s tick deals the recycled card back into the hand.
            Assert.Contains(played, hand.Cards);
            Assert.Equal(2, hand.Cards.Count);
            Assert.Equal(0, scene.PokerDeck.DiscardCount);

            // An added spell joins the draw pile (1 + 1 = 2), while a discarded one goes onto the
            // discard pile.
            scene.Bus.Fire(new SpellCardAddedSignal(Spell("bonus")));
            scene.Bus.Fire(new SpellCardDiscardedSignal(Spell("used")));
            Assert.Equal(2, scene.SpellDeck.DrawCount);
            Assert.Equal(1, scene.SpellDeck.DiscardCount);

            // Disabled, the manager neither recycles nor draws.
            scene.DrawManagerObject.SetActive(false);
            hand.Remove(played);
            scene.Bus.Fire(new PokerCardDiscardedSignal(played));
            scene.Bus.Fire(new SpellCardAddedSignal(Spell("late")));
            FrameRunner.Run(8, 0.25f);
            // The discard was not recycled, the late spell was not added, and the 3 s spell tick
            // dealt nothing.
            Assert.Equal(0, scene.PokerDeck.DiscardCount);
            Assert.Equal(2, scene.SpellDeck.DrawCount);
            Assert.Empty(scene.Get<SpellHand>().Cards);
        }

        [Fact]
        public void DeckShufflesOnInitializeAndRefillsFromItsDiscardPile()
        {
            FrameRunner.Reset();
            // A fixed seed makes the shuffle, and so the NotEqual check below, the same on every
            // run.
            Random.InitState(7);
            List<PokerCardSO> cards = PokerCards(13);
            var deck = ScriptableObject.CreateInstance<PokerDeck>().Set("_cards", cards);
            deck.Initialize();
            var order = new List<PokerCardSO>();
            while (deck.TryDraw(out PokerCardSO card)) order.Add(card);

            Assert.Equal(cards.ToHashSet(), order.ToHashSet());
            Assert.Equal(13, order.Count);
            // The seeded order is checked to differ from the authored list reversed.
            Assert.NotEqual(Enumerable.Reverse(cards), order);
            // With both piles empty, TryDraw returns false and a null card.
            Assert.False(deck.TryDraw(out PokerCardSO none));
            Assert.Null(none);

            deck.Discard(order[0]);
            deck.Discard(order[1]);
            // The draw pile is empty, so the two discards go back in and one of them is drawn,
            // leaving one to draw and none discarded.
            Assert.True(deck.TryDraw(out PokerCardSO again));
            Assert.Contains(again, order.Take(2));
            Assert.Equal((1, 0), (deck.DrawCount, deck.DiscardCount));

            // Initialize starts over from the authored list and forgets the discard pile.
            deck.Discard(again);
            deck.Initialize();
            Assert.Equal((13, 0), (deck.DrawCount, deck.DiscardCount));
        }
    }
}
