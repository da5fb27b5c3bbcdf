using TorneMex.Cards.Spell.Events;
using TorneMex.Core.Events;
using TorneMex.ECS.Components.Delivery;
using Unity.Entities;
using VContainer;
using VContainer.Unity;

namespace TorneMex.Game.Bridges.Spell
{
    /// <summary>
    /// Fires SpellPersistentAoeEndedSignal for each zone in the PendingPersistentAoeEnded buffer
    /// and clears it.
    /// </summary>
    public sealed class SpellPersistentAoeEndBridge : SingletonBridge, IStartable
    {
        private SignalBus _signalBus;

        protected override ComponentType SingletonComponent => ComponentType.ReadWrite<PendingPersistentAoeEnded>();

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            _signalBus = signalBus;
        }

        // An entry point, so the scope's start creates this bridge; nothing else resolves it.
        void IStartable.Start()
        {
        }

        protected override void OnTick()
        {
            DynamicBuffer<PendingPersistentAoeEnded> buffer = EntityManager.GetBuffer<PendingPersistentAoeEnded>(Singleton);
            if (buffer.Length == 0) return;

            // Copied out and cleared before firing, as handlers may change entity structure.
            var zones = new Entity[buffer.Length];
            for (int i = 0; i < buffer.Length; i++)
            {
                zones[i] = buffer[i].Zone;
            }

            buffer.Clear();

            foreach (Entity zone in zones)
            {
                _signalBus.Fire(new SpellPersistentAoeEndedSignal(zone));
            }
        }
    }
}
