using TorneMex.Cards.Shared;
using TorneMex.Cards.Spell.Data;
using UnityEngine.Scripting;

namespace TorneMex.Cards.Spell.Logic
{
    /// <summary>
    /// Holds the player's spell cards. Capacity comes from the draw config's spell limit.
    /// </summary>
    public sealed class SpellHand : Hand<SpellCardSO>
    {
        [Preserve]
        public SpellHand(DrawConfig config) : base(config.MaxSpell)
        {
        }
    }
}
