/*
 * Event payload naming a poker card to add to the current selection.
 */
using TorneMex.Cards.Poker.Data;

namespace TorneMex.Cards.Poker.Events
{
    public sealed class PokerCardSelectedSignal
    {
        public PokerCardSelectedSignal(PokerCardSO card)
        {
            Card = card;
        }

        public PokerCardSO Card { get; }
    }
}
