using TorneMex.Cards.Shared;
using UnityEngine;

namespace TorneMex.Cards.Poker.Data
{
    /// <summary>
    /// Deck for Poker.
    /// Right-click in Project window → Create → Poker Deck to create.
    /// </summary>
    [CreateAssetMenu(fileName = "PokerDeck", menuName = "Dead Man's Hand/Poker Deck")]
    public sealed class PokerDeck : Deck<PokerCardSO>
    {

    }
}
