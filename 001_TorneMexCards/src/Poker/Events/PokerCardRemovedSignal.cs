/*
 * Event payload that carries a single poker card, the one reported as removed.
 */
using TorneMex.Cards.Poker.Data;

namespace TorneMex.Cards.Poker.Events
{
    public sealed class PokerCardRemovedSignal
    {
        public PokerCardRemovedSignal(PokerCardSO card)
        {
            Card = card;
        }

        public PokerCardSO Card { get; }
    }
}
