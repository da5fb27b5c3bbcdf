namespace TorneMex.Cards.Poker.Enums
{
    /// <summary>
    /// Card rank values. Ace is numerically 1.
    /// </summary>
    public enum Rank : byte
    {
        /// <summary>
        /// Ace is 1, not 14, and RankToSuffix depends on these byte values for its two-digit
        /// suffix.
        /// </summary>
        Ace     = 1,
        Two     = 2,
        Three   = 3,
        Four    = 4,
        Five    = 5,
        Six     = 6,
        Seven   = 7,
        Eight   = 8,
        Nine    = 9,
        Ten     = 10,
        Jack    = 11,
        Queen   = 12,
        King    = 13,
    }
}
