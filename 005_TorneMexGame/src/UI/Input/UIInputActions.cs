/*
 * An empty class with no members, state or behaviour.
 */
namespace TorneMex.Game.UI.Input
{
    public sealed class UIInputActions
    {
    }
}
