/*
 * Spell elements; underlying values follow declaration order, starting at zero.
 */
namespace TorneMex.Cards.Spell.Data
{
	public enum SpellElement
	{
		Fire,
		Frost,
		Lightning,
		Poison,
		Heal,
		Vamp,
	}
}
