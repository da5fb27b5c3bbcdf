/*
 * Turns a set of cards into a combination and a numeric strength. PokerHandClassifier picks the
 * combination, and PokerModifiers supplies the multiplier, ace bonus and coefficients.
 */
using System;
using System.Collections.Generic;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;

namespace TorneMex.Cards.Poker.Logic
{
    public static class PokerHandScorer
    {
        public static (PokerCombination? Combination, double Strength) Evaluate(
            IReadOnlyList<PokerCardSO> hand,
            PokerModifiers modifiers)
        {
            if (hand.Count == 0)
            {
                return (null, 0);
            }

            var combination = PokerHandClassifier.ClassifySelection(hand);
            // Combinations without a multiplier entry, and hands with no combination, use 1.0.
            double mult = combination.HasValue
                ? modifiers.Modifiers.GetValueOrDefault(combination.Value, 1.0)
                : 1.0;

            double sum = 0;
            foreach (var card in hand)
            {
                sum += (byte)card.Rank;
            }

            int aceBonus = combination.HasValue ? modifiers.Aces[combination.Value] : 0;

            // For example, rank sum 20, SumCoeff 1, CountPunish 0.9 and two cards give 16.2; an
            // ace bonus of 1 adds 14 for 30.2, which multiplier 2 and ScaleCoeff 1 turn into 60.4.
            double baseStrength = (sum * modifiers.SumCoeff * Math.Pow(modifiers.CountPunish, hand.Count)) + aceBonus * 14;
            return (combination, baseStrength * mult * modifiers.ScaleCoeff);
        }
    }
}
