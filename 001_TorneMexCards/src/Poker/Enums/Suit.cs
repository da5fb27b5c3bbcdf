/*
 * Suit names, lowercased, form part of poker sprite registry keys.
 */
namespace TorneMex.Cards.Poker.Enums
{
    /// <summary>Standard playing‑card suits.</summary>
    public enum Suit
    {
        Hearts,
        Spades,
        Diamonds,
        Clubs,
    }
}
