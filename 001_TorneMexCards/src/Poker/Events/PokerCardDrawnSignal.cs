/*
 * Event payload carrying the single poker card reported as drawn into play.
 */
using TorneMex.Cards.Poker.Data;

namespace TorneMex.Cards.Poker.Events
{
    public sealed class PokerCardDrawnSignal
    {
        public PokerCardDrawnSignal(PokerCardSO card)
        {
            Card = card;
        }

        public PokerCardSO Card { get; }
    }
}
