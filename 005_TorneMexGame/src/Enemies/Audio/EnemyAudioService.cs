/*
 * An empty class with no members, state or behaviour.
 */
namespace TorneMex.Game.Enemies.Audio
{
    public sealed class EnemyAudioService
    {
    }
}
