/*
 * Test helpers that set serialized fields by name through GameScene.Set and return the target, so
 * a PokerCardSO gets its rank and suit in one expression.
 */
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using TorneMex.Example;
using UnityEngine;

namespace TorneMex.Tests
{
    /// <summary>Fills serialized fields as an asset load would.</summary>
    public static class TestAssets
    {
        public static T Set<T>(this T target, string field, object value) => GameScene.Set(target, field, value);

        public static PokerCardSO Card(Rank rank, Suit suit) =>
            ScriptableObject.CreateInstance<PokerCardSO>().Set("Rank", rank).Set("Suit", suit);
    }
}
