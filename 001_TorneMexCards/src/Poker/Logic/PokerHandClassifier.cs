/*
 * Reduces a set of cards to the single strongest combination they contain. It asks
 * PokerCombinationFinder for every combination found, then walks a fixed priority list from
 * straight flush down to pair and returns the first one present.
 */
using System.Collections.Generic;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;

namespace TorneMex.Cards.Poker.Logic
{
    public static class PokerHandClassifier
    {
        private static readonly PokerCombination[] _priority =
        {
            PokerCombination.StraightFlush,
            PokerCombination.Four,
            PokerCombination.FullHouse,
            PokerCombination.Flush,
            PokerCombination.Straight,
            PokerCombination.Three,
            PokerCombination.TwoPairs,
            PokerCombination.Pair,
        };

        public static PokerCombination? ClassifySelection(IReadOnlyList<PokerCardSO> cards)
        {
            // Fewer than two cards are classed as having no combination without searching.
            if (cards.Count < 2)
            {
                return null;
            }

            var best = PokerCombinationFinder.FindBestCombinations(cards);
            foreach (var combo in _priority)
            {
                if (best.ContainsKey(combo))
                {
                    return combo;
                }
            }

            return null;
        }
    }
}
