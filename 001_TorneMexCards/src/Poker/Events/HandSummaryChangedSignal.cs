/*
 * Carries the result of one hand evaluation: the detected combination, or null when none applies,
 * and its computed strength.
 */
using TorneMex.Cards.Poker.Enums;

namespace TorneMex.Cards.Poker.Events
{
    public sealed class HandSummaryChangedSignal
    {
        public HandSummaryChangedSignal(PokerCombination? combination, double strength)
        {
            Combination = combination;
            Strength = strength;
        }

        public PokerCombination? Combination { get; }
        public double Strength { get; }
    }
}
