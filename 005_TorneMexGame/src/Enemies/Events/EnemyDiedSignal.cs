/*
 * Carries the id of an enemy that died, fixed at construction.
 */
namespace TorneMex.Game.Enemies.Events
{
    public sealed class EnemyDiedSignal
    {
        public EnemyDiedSignal(string enemyId)
        {
            EnemyId = enemyId;
        }

        public string EnemyId { get; }
    }
}
