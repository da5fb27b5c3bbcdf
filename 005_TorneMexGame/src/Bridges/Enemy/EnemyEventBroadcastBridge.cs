using System;
using TorneMex.Core.Events;
using TorneMex.ECS.Components.Enemy;
using TorneMex.Game.Enemies.Events;
using Unity.Entities;
using VContainer;

namespace TorneMex.Game.Bridges.Enemy
{
    /// <summary>
    /// Fires EnemyDiedSignal for each PendingEnemyDeathEvent and clears the buffer, after
    /// XpOrbSpawnSystem has read it this frame.
    /// </summary>
    public sealed class EnemyEventBroadcastBridge : SingletonBridge, IDisposable
    {
        private SignalBus _signalBus;

        protected override ComponentType SingletonComponent => ComponentType.ReadWrite<PendingEnemyDeathEvent>();

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        protected override void OnTick()
        {
            if (_signalBus == null) return;

            DynamicBuffer<PendingEnemyDeathEvent> buffer = EntityManager.GetBuffer<PendingEnemyDeathEvent>(Singleton);
            if (buffer.Length == 0) return;

            // Ids are copied out and the buffer cleared before firing, since handlers may change
            // entity structure and invalidate the buffer.
            var enemyIds = new string[buffer.Length];
            for (int i = 0; i < buffer.Length; i++)
            {
                enemyIds[i] = buffer[i].EnemyId.ToString();
            }

            buffer.Clear();

            foreach (string enemyId in enemyIds)
            {
                _signalBus.Fire(new EnemyDiedSignal(enemyId));
            }
        }

        /// <summary>
        /// Stops firing into the bus of a scope that is gone.
        /// </summary>
        public void Dispose()
        {
            _signalBus = null;
        }
    }
}
