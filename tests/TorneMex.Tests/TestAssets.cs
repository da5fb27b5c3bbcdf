using System;
using System.Reflection;
using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Poker.Enums;
using UnityEngine;

namespace TorneMex.Tests
{
    /// <summary>Fills serialized fields as an asset load would.</summary>
    public static class TestAssets
    {
        public static T Set<T>(this T target, string field, object value)
        {
            for (Type t = target.GetType(); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    ?? t.GetField($"<{field}>k__BackingField", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
                if (f != null)
                {
                    f.SetValue(target, value);
                    return target;
                }
            }
            throw new MissingFieldException(target.GetType().Name, field);
        }

        public static object Call(this object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Invoke(target, args);

        public static PokerCardSO Card(Rank rank, Suit suit) =>
            ScriptableObject.CreateInstance<PokerCardSO>().Set("Rank", rank).Set("Suit", suit);
    }
}
