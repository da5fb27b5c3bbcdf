/*
 * An empty class with no members, state or behaviour.
 */
namespace TorneMex.Game.State
{
    public sealed class GameStateService
    {
    }
}
