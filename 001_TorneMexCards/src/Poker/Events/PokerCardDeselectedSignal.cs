/*
 * Event payload naming a poker card to take out of the current selection.
 */
using TorneMex.Cards.Poker.Data;

namespace TorneMex.Cards.Poker.Events
{
    public sealed class PokerCardDeselectedSignal
    {
        public PokerCardDeselectedSignal(PokerCardSO card)
        {
            Card = card;
        }

        public PokerCardSO Card { get; }
    }
}
