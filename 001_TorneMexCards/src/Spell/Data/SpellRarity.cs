/*
 * Three spell rarity tiers, numbered from zero in declaration order.
 */
namespace TorneMex.Cards.Spell.Data
{
	public enum SpellRarity
	{
		Common,
		Rare,
		Legendary,
	}
}
