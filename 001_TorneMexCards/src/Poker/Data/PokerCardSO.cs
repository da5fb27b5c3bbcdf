/*
 * Defines a card asset, creatable from the Unity asset menu, that adds a serialized rank and suit
 * to CardSO.
 */
using TorneMex.Cards.Poker.Enums;
using TorneMex.Cards.Shared;
using UnityEngine;

namespace TorneMex.Cards.Poker.Data
{
    [CreateAssetMenu(menuName = "DMH/Cards/Poker Card", fileName = "PokerCard")]
    public sealed class PokerCardSO : CardSO
    {
        [field: SerializeField] public Rank Rank { get; private set; }
        [field: SerializeField] public Suit Suit { get; private set; }
    }
}
