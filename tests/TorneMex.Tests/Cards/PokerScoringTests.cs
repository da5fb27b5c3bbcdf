/*
 * Checks hand classification and scoring against one fixed set of modifiers. The classifier
 * reports the single highest combination in a selection. The expected strengths are written as
 * rank sum times 0.9 raised to the card count, plus the ace term when the hand has a combination,
 * all times that combination's multiplier.
 */
using System.Collections.Generic;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Poker.Logic;
using UnityEngine;
using Xunit;
using static TorneMex.Tests.TestAssets;

namespace TorneMex.Tests.Cards
{
    public class PokerScoringTests
    {
        /// <summary>
        /// Pair has a 2.0 multiplier and an Aces entry of 1, and Flush has only an Aces entry. No
        /// other combination appears in either table, which the missing-entry test below relies on.
        /// SumCoeff and ScaleCoeff are 1.0 and CountPunish is 0.9.
        /// </summary>
        private static PokerModifiers Modifiers() =>
            ScriptableObject.CreateInstance<PokerModifiers>()
                .Set("Modifiers", new Dictionary<PokerCombination, double> { [PokerCombination.Pair] = 2.0 })
                .Set("Aces", new Dictionary<PokerCombination, int> { [PokerCombination.Pair] = 1, [PokerCombination.Flush] = 0 })
                .Set("SumCoeff", 1.0).Set("CountPunish", 0.9).Set("ScaleCoeff", 1.0);

        [Fact]
        public void PairIsClassifiedAndScoredWithItsMultiplierAndAceBonus()
        {
            var hand = new[] { Card(Rank.Seven, Suit.Hearts), Card(Rank.Seven, Suit.Spades), Card(Rank.Two, Suit.Clubs) };

            var (combination, strength) = PokerHandScorer.Evaluate(hand, Modifiers());

            Assert.Equal(PokerCombination.Pair, combination);
            // 16 is the rank sum 7+7+2 and 0.729 is 0.9 cubed for three cards. The added 14 is the
            // ace bonus named in the test, and the whole is doubled by the Pair multiplier.
            Assert.Equal((16 * 0.729 + 14) * 2.0, strength, 6);
        }

        [Fact]
        public void FlushOfFiveSuitedCardsBeatsItsPair()
        {
            var hand = new[]
            {
                Card(Rank.Two, Suit.Hearts), Card(Rank.Five, Suit.Hearts), Card(Rank.Nine, Suit.Hearts),
                Card(Rank.Jack, Suit.Hearts), Card(Rank.King, Suit.Hearts), Card(Rank.King, Suit.Spades),
            };

            // Six cards hold both a pair of kings and five hearts, and the classifier reports the
            // flush rather than the pair.
            Assert.Equal(PokerCombination.Flush, PokerHandClassifier.ClassifySelection(hand));
        }

        [Fact]
        public void HandWithNoCombinationScoresItsRankSumOnly()
        {
            var hand = new[] { Card(Rank.Two, Suit.Hearts), Card(Rank.Nine, Suit.Spades) };

            var (combination, strength) = PokerHandScorer.Evaluate(hand, Modifiers());

            Assert.Null(combination);
            // With no combination there is no multiplier and no ace term: the rank sum 2+9 = 11 is
            // multiplied by 0.9 squared (0.81) for two cards.
            Assert.Equal(11 * 0.81, strength, 6);
        }

        [Fact]
        public void ClassifierRules()
        {
            // A single card never forms a combination, and the ace counts low in the 5-high straight.
            Assert.Null(PokerHandClassifier.ClassifySelection(new[] { Card(Rank.Ace, Suit.Hearts) }));
            var wheel = new[]
            {
                Card(Rank.Ace, Suit.Clubs), Card(Rank.Two, Suit.Clubs), Card(Rank.Three, Suit.Clubs),
                Card(Rank.Four, Suit.Clubs), Card(Rank.Five, Suit.Clubs),
            };
            // Ace, two, three, four and five of one suit make a run only with the ace counted as
            // one, so the result is a straight flush and not a plain flush.
            Assert.Equal(PokerCombination.StraightFlush, PokerHandClassifier.ClassifySelection(wheel));
            var fullHouse = new[]
            {
                Card(Rank.King, Suit.Clubs), Card(Rank.King, Suit.Hearts), Card(Rank.King, Suit.Spades),
                Card(Rank.Four, Suit.Clubs), Card(Rank.Four, Suit.Hearts),
            };
            Assert.Equal(PokerCombination.FullHouse, PokerHandClassifier.ClassifySelection(fullHouse));
        }

        [Fact]
        public void ScorerThrowsWhenTheCombinationHasNoAceEntry()
        {
            var three = new[] { Card(Rank.Four, Suit.Clubs), Card(Rank.Four, Suit.Hearts), Card(Rank.Four, Suit.Spades) };

            // Three of a kind has no entry in these modifiers' Aces table, so scoring throws
            // instead of treating the bonus as zero.
            Assert.Throws<KeyNotFoundException>(() => PokerHandScorer.Evaluate(three, Modifiers()));
            // An empty selection scores no combination and zero strength with the same modifiers.
            Assert.Equal((null, 0.0), PokerHandScorer.Evaluate(new PokerCardSO[0], Modifiers()));
        }
    }
}
