/*
 * Detects poker combinations in a set of cards and picks a high card. FindBestCombinations groups
 * the cards by rank, sorted from highest to lowest with aces counted as 14. Each helper writes at
 * most one entry into a shared result dictionary keyed by combination, so a lower-ranked group
 * wins only when no higher one qualifies. Straights come from FindStraight, which indexes one card
 * per rank and asks TryRun for consecutive runs; the same search run on the cards of a five-card
 * suit yields the straight flush.
 */
using System.Collections.Generic;
using System.Linq;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;

namespace TorneMex.Cards.Poker.Logic
{
    public static class PokerCombinationFinder
    {
        private const int StraightWidth = 5;
        /// <summary>
        /// Rank value used for the ace when ordering cards, so it sorts above the king.
        /// </summary>
        private const int AceHighValue = 14;

        /// <summary>
        /// Returns the first card holding the top ace-high value; later cards of equal value do not
        /// replace it. An empty hand returns null.
        /// </summary>
        public static PokerCardSO FindHighCard(IReadOnlyList<PokerCardSO> hand)
        {
            PokerCardSO best = null;
            int bestValue = int.MinValue;
            foreach (var card in hand)
            {
                int value = HighValue(card.Rank);
                if (value > bestValue)
                {
                    bestValue = value;
                    best = card;
                }
            }
            return best;
        }

        public static Dictionary<PokerCombination, List<PokerCardSO>> FindBestCombinations(IReadOnlyList<PokerCardSO> hand)
        {
            var result = new Dictionary<PokerCombination, List<PokerCardSO>>();
            // Sorting the groups high to low makes every FirstOrDefault below pick the highest
            // qualifying rank. For 9 9 K K K, the pair and the three are both taken from the
            // kings, two pairs is K K 9 9 and the full house is K K K 9 9.
            var rankGroups = hand.GroupBy(c => c.Rank).OrderByDescending(g => HighValue(g.Key)).ToList();

            TryAddNOfAKind(rankGroups, result, 2, PokerCombination.Pair);
            TryAddNOfAKind(rankGroups, result, 3, PokerCombination.Three);
            TryAddNOfAKind(rankGroups, result, 4, PokerCombination.Four);
            TryAddTwoPairs(rankGroups, result);
            TryAddFullHouse(rankGroups, result);

            var straight = FindStraight(hand);
            if (straight != null)
            {
                result[PokerCombination.Straight] = straight;
            }

            // Only the first suit, in order of first appearance, with at least five cards is used;
            // its five highest cards form the flush.
            var suitGroup = hand.GroupBy(c => c.Suit).FirstOrDefault(g => g.Count() >= StraightWidth);
            var suitedCards = suitGroup?.ToList();
            if (suitedCards != null)
            {
                result[PokerCombination.Flush] = suitedCards.OrderByDescending(c => HighValue(c.Rank)).Take(StraightWidth).ToList();
                // Searches every card of that suit, not just the five kept for the flush, so a
                // straight flush lower than the flush cards is still found.
                var straightFlush = FindStraight(suitedCards);
                if (straightFlush != null)
                {
                    result[PokerCombination.StraightFlush] = straightFlush;
                }
            }

            return result;
        }

        private static void TryAddNOfAKind(
            List<IGrouping<Rank, PokerCardSO>> rankGroups,
            Dictionary<PokerCombination, List<PokerCardSO>> result,
            int count,
            PokerCombination combo)
        {
            // A group with more cards than asked for still qualifies, so a triple can supply the
            // pair; only its first count cards are kept.
            var group = rankGroups.FirstOrDefault(g => g.Count() >= count);
            if (group != null)
            {
                result[combo] = group.Take(count).ToList();
            }
        }

        private static void TryAddTwoPairs(
            List<IGrouping<Rank, PokerCardSO>> rankGroups,
            Dictionary<PokerCombination, List<PokerCardSO>> result)
        {
            // Needs two distinct ranks with at least two cards each; the two highest of them
            // supply two cards apiece.
            var pairs = rankGroups.Where(g => g.Count() >= 2).ToList();
            if (pairs.Count < 2)
            {
                return;
            }

            var pairCards = new List<PokerCardSO>(4);
            pairCards.AddRange(pairs[0].Take(2));
            pairCards.AddRange(pairs[1].Take(2));
            result[PokerCombination.TwoPairs] = pairCards;
        }

        private static void TryAddFullHouse(
            List<IGrouping<Rank, PokerCardSO>> rankGroups,
            Dictionary<PokerCombination, List<PokerCardSO>> result)
        {
            var triple = rankGroups.FirstOrDefault(g => g.Count() >= 3);
            if (triple == null)
            {
                return;
            }

            // The pair must be a different rank from the triple; a second, lower triple can serve
            // as the pair.
            var pair = rankGroups.FirstOrDefault(g => g.Key != triple.Key && g.Count() >= 2);
            if (pair == null)
            {
                return;
            }

            var combo = new List<PokerCardSO>(5);
            combo.AddRange(triple.Take(3));
            combo.AddRange(pair.Take(2));
            result[PokerCombination.FullHouse] = combo;
        }

        private static List<PokerCardSO> FindStraight(IReadOnlyList<PokerCardSO> cards)
        {
            var byRank = new Dictionary<Rank, PokerCardSO>();
            foreach (var card in cards)
            {
                // TryAdd keeps the first card seen for each rank, so repeated ranks are ignored
                // and fewer than five distinct ranks cannot make a straight.
                byRank.TryAdd(card.Rank, card);
            }

            if (byRank.Count < StraightWidth)
            {
                return null;
            }

            bool hasAce = byRank.ContainsKey(Rank.Ace);

            // The ace-high run is checked first as the best possible straight, with the ace placed
            // in front of the king-to-ten run.
            if (hasAce)
            {
                var ace10 = TryRun(byRank, (int)Rank.King, (int)Rank.Ten);
                if (ace10 != null)
                {
                    ace10.Insert(0, byRank[Rank.Ace]);
                    return ace10;
                }
            }

            // Then each window of five consecutive rank values is tried from the king down, so
            // high King covers King to Nine, and the first complete window is the highest
            // straight. Cards come back ordered from high to low.
            for (int high = (int)Rank.King; high >= (int)Rank.Five; high--)
            {
                int low = high - StraightWidth + 1;
                var run = TryRun(byRank, high, low);
                if (run != null)
                {
                    return run;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the run from high down to low by raw rank value and gives up with null at the
        /// first missing rank.
        /// </summary>
        private static List<PokerCardSO> TryRun(Dictionary<Rank, PokerCardSO> byRank, int high, int low)
        {
            var run = new List<PokerCardSO>(high - low + 1);
            for (int r = high; r >= low; r--)
            {
                if (!byRank.TryGetValue((Rank)r, out var card))
                {
                    return null;
                }
                run.Add(card);
            }
            return run;
        }

        /// <summary>
        /// Maps the ace to 14 for ordering and leaves every other rank at its enum value.
        /// </summary>
        private static int HighValue(Rank rank)
        {
            return rank == Rank.Ace ? AceHighValue : (int)rank;
        }
    }
}
