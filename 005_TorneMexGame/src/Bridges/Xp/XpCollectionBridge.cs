/*
 * Each frame, once the PendingXpCollection singleton exists, adds every buffered amount to
 * RunXPService in buffer order. It then empties the buffer so no amount is counted twice.
 */
using TorneMex.ECS.Components.Xp;
using TorneMex.Game.Run.Services;
using Unity.Entities;
using VContainer;

namespace TorneMex.Game.Bridges.Xp
{
    /// <summary>
    /// Moves the XP of collected orbs from the PendingXpCollection buffer into the run's XP.
    /// </summary>
    public sealed class XpCollectionBridge : SingletonBridge
    {
        private RunXPService _runXp;

        protected override ComponentType SingletonComponent => ComponentType.ReadWrite<PendingXpCollection>();

        [Inject]
        public void Construct(RunXPService runXp)
        {
            _runXp = runXp;
        }

        protected override void OnTick()
        {
            DynamicBuffer<PendingXpCollection> buffer = EntityManager.GetBuffer<PendingXpCollection>(Singleton);
            for (int i = 0; i < buffer.Length; i++)
            {
                _runXp.AddXp(buffer[i].Amount);
            }

            // For example, entries of 3 and 5 add 8 in total, and the next frame starts with an
            // empty buffer.
            buffer.Clear();
        }
    }
}
