/*
 * Event payload that carries a single poker card, the one reported as discarded.
 */
using TorneMex.Cards.Poker.Data;

namespace TorneMex.Cards.Poker.Events
{
    public sealed class PokerCardDiscardedSignal
    {
        public PokerCardDiscardedSignal(PokerCardSO card)
        {
            Card = card;
        }

        public PokerCardSO Card { get; }
    }
}
