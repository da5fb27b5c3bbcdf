/*
 * Poker hand type that passes config.MaxPoker to the shared Hand base as its limit.
 */
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Shared;
using UnityEngine.Scripting;

namespace TorneMex.Cards.Poker.Logic
{
    public sealed class PokerHand : Hand<PokerCardSO>
    {
        [Preserve]
        public PokerHand(DrawConfig config) : base(config.MaxPoker)
        {
        }
    }
}
