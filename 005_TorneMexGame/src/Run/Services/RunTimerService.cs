/*
 * An empty class with no members, state or behaviour.
 */
namespace TorneMex.Game.Run.Services
{
    public sealed class RunTimerService
    {
    }
}
