namespace TorneMex.Cards.Poker.Enums
{
    /// <summary>
    /// Poker combinations that can be scored.
    /// </summary>
    public enum PokerCombination
    {
        /// <summary>
        /// Declared order is not sorted by hand strength, since TwoPairs follows Four; do not rely
        /// on numeric values for ranking.
        /// </summary>
        Pair,
        Three,
        Straight,
        Flush,
        Four,
        TwoPairs,
        FullHouse,
        StraightFlush,
    }
}
