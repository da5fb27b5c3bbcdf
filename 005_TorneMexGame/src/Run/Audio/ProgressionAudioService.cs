/*
 * An empty class with no members, state or behaviour.
 */
namespace TorneMex.Game.Run.Audio
{
    public sealed class ProgressionAudioService
    {
    }
}
