/*
 * Deck asset type for spell cards, built on the shared Deck base.
 */
using TorneMex.Cards.Shared;
using UnityEngine;

namespace TorneMex.Cards.Spell.Data
{
    [CreateAssetMenu(fileName = "SpellDeck", menuName = "Dead Man's Hand/Spell Deck")]
    public sealed class SpellDeck : Deck<SpellCardSO>
    {
    }
}
