/*
 * Tests the poker selection service and the combination finder. The service follows card selected
 * and deselected signals, keeps an ordered selection without duplicates and publishes a
 * HandSummaryChangedSignal after each change. The finder reports the best cards for every
 * combination present in a set of cards. The service's finder methods read the scene's PokerHand,
 * while the static finder takes arrays directly.
 */
using System.Collections.Generic;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Poker.Events;
using TorneMex.Cards.Poker.Logic;
using Xunit;
using static TorneMex.Tests.TestAssets;

namespace TorneMex.Tests.Cards
{
    public class SelectionTests
    {
        [Fact]
        public void SelectionFollowsItsSignalsAndPublishesEachSummary()
        {
            var scene = new CardScene().Start();
            var summaries = new List<HandSummaryChangedSignal>();
            scene.Bus.Subscribe<HandSummaryChangedSignal>(summaries.Add);
            var selection = scene.Get<PokerSelectionService>();
            PokerCardSO a = Card(Rank.Seven, Suit.Hearts), b = Card(Rank.Seven, Suit.Spades), c = Card(Rank.Two, Suit.Clubs);

            // a is listed twice and its second copy is ignored. Two cards are added, and one
            // summary is published per added card.
            selection.SetSelection(new[] { a, b, a });
            Assert.Equal(new[] { a, b }, selection.Selected);
            Assert.Equal(2, summaries.Count);
            // The first summary covers a alone, which forms no combination.
            Assert.Null(summaries[0].Combination);
            Assert.Equal(PokerCombination.Pair, summaries[1].Combination);
            // Written as the rank sum 7+7 = 14 times the pair multiplier 2.0. HandStrength then
            // holds the latest summary's value of 28.
            Assert.Equal(14 * 2.0, summaries[1].Strength);
            Assert.Equal(28.0, selection.HandStrength);

            // The dropped card goes before the new one is added.
            summaries.Clear();
            // Going from {a,b} to {b,c}, b alone scores 7 after a leaves, and b with c scores 7+2
            // = 9.
            selection.SetSelection(new[] { b, c });
            Assert.Equal(new[] { b, c }, selection.Selected);
            Assert.Equal(new double[] { 7, 9 }, summaries.ConvertAll(s => s.Strength));
            Assert.Null(summaries[1].Combination);

            // Selecting a held card or dropping an unheld one changes nothing.
            summaries.Clear();
            // b is already held and a is not, so neither signal changes the selection and no
            // summary is published.
            scene.Bus.Fire(new PokerCardSelectedSignal(b));
            scene.Bus.Fire(new PokerCardDeselectedSignal(a));
            Assert.Empty(summaries);

            selection.ClearSelection();
            Assert.Empty(selection.Selected);
            // Clearing publishes exactly one summary, with no combination and zero strength.
            Assert.Equal((null, 0.0), (summaries[0].Combination, summaries[0].Strength));

            // Disposed with its scope, the service no longer listens.
            scene.Container.Dispose();
            scene.Bus.Fire(new PokerCardSelectedSignal(a));
            // a would be selected if the service still listened.
            Assert.Empty(selection.Selected);
        }

        [Fact]
        public void FinderReportsTheHighestExampleOfEveryKindInTheHand()
        {
            var scene = new CardScene().Start();
            var hand = scene.Get<PokerHand>();
            var selection = scene.Get<PokerSelectionService>();
            PokerCardSO kh = Card(Rank.King, Suit.Hearts), ks = Card(Rank.King, Suit.Spades), kd = Card(Rank.King, Suit.Diamonds);
            PokerCardSO fc = Card(Rank.Five, Suit.Clubs), fs = Card(Rank.Five, Suit.Spades), nine = Card(Rank.Nine, Suit.Hearts);
            // The cards are added out of rank order. The results show the finder sorting by rank
            // while equal ranks keep hand order (kh, ks, kd).
            foreach (var card in new[] { fc, kh, nine, ks, fs, kd }) hand.Add(card);

            var best = selection.FindBestCombinations();
            // Keys follow combination order. With only kings, fives and a nine there is no
            // straight, flush or four of a kind.
            Assert.Equal(new[] { PokerCombination.Pair, PokerCombination.Three, PokerCombination.TwoPairs, PokerCombination.FullHouse },
                best.Keys);
            Assert.Equal(new[] { kh, ks }, best[PokerCombination.Pair]);
            Assert.Equal(new[] { kh, ks, kd }, best[PokerCombination.Three]);
            // Two pairs take the highest pair first, kings then fives, each in hand order.
            Assert.Equal(new[] { kh, ks, fc, fs }, best[PokerCombination.TwoPairs]);
            // The full house is the three kings plus the remaining pair of fives.
            Assert.Equal(new[] { kh, ks, kd, fc, fs }, best[PokerCombination.FullHouse]);
            // Equal ranks keep the first card; the ace counts high.
            Assert.Same(kh, selection.FindHighCard());
            PokerCardSO ace = Card(Rank.Ace, Suit.Clubs);
            hand.Add(ace);
            Assert.Same(ace, selection.FindHighCard());
            Assert.Null(PokerCombinationFinder.FindHighCard(new PokerCardSO[0]));
            // Three unrelated ranks give an empty map, not null.
            Assert.Empty(PokerCombinationFinder.FindBestCombinations(new[] { kh, nine, fc }));
        }

        [Fact]
        public void FinderRulesForStraightsAndFlushes()
        {
            PokerCardSO ah = Card(Rank.Ace, Suit.Hearts), kh = Card(Rank.King, Suit.Hearts), qh = Card(Rank.Queen, Suit.Hearts);
            PokerCardSO jh = Card(Rank.Jack, Suit.Hearts), ts = Card(Rank.Ten, Suit.Spades), nh = Card(Rank.Nine, Suit.Hearts);
            PokerCardSO twoH = Card(Rank.Two, Suit.Hearts);

            // Ace-high straight across suits; the flush keeps its five highest hearts and is no straight flush.
            var best = PokerCombinationFinder.FindBestCombinations(new[] { twoH, nh, ts, jh, qh, kh, ah });
            Assert.Equal(new[] { ah, kh, qh, jh, ts }, best[PokerCombination.Straight]);
            Assert.Equal(new[] { ah, kh, qh, jh, nh }, best[PokerCombination.Flush]);
            Assert.False(best.ContainsKey(PokerCombination.StraightFlush));

            // The highest run wins the straight; the suited wheel (ace low) is the straight flush.
            PokerCardSO[] wheel = { Card(Rank.Ace, Suit.Clubs), Card(Rank.Two, Suit.Clubs), Card(Rank.Three, Suit.Clubs),
                Card(Rank.Four, Suit.Clubs), Card(Rank.Five, Suit.Clubs) };
            PokerCardSO six = Card(Rank.Six, Suit.Diamonds);
            best = PokerCombinationFinder.FindBestCombinations(new[] { wheel[0], wheel[1], wheel[2], wheel[3], wheel[4], six });
            // The higher run 6-5-4-3-2 wins the straight over the wheel. Only the five clubs form
            // the straight flush, with the ace counted low and listed last.
            Assert.Equal(new[] { six, wheel[4], wheel[3], wheel[2], wheel[1] }, best[PokerCombination.Straight]);
            Assert.Equal(new[] { wheel[4], wheel[3], wheel[2], wheel[1], wheel[0] }, best[PokerCombination.StraightFlush]);

            // Four cards in a run, or five with a repeated rank, are no straight; four of a kind is also a three and pair.
            best = PokerCombinationFinder.FindBestCombinations(new[] { jh, ts, nh, Card(Rank.Eight, Suit.Clubs), Card(Rank.Ten, Suit.Clubs) });
            Assert.False(best.ContainsKey(PokerCombination.Straight));
            var quads = new[] { Card(Rank.Four, Suit.Clubs), Card(Rank.Four, Suit.Hearts), Card(Rank.Four, Suit.Spades), Card(Rank.Four, Suit.Diamonds) };
            best = PokerCombinationFinder.FindBestCombinations(quads);
            Assert.Equal(quads, best[PokerCombination.Four]);
            // A three taken from quads holds three cards. With no second rank there is no full
            // house and no two pairs.
            Assert.Equal(3, best[PokerCombination.Three].Count);
            Assert.False(best.ContainsKey(PokerCombination.FullHouse));
            Assert.False(best.ContainsKey(PokerCombination.TwoPairs));
        }
    }
}
