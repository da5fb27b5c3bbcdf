using System;
using TorneMex.Core.Events;
using TorneMex.Core.Interfaces;
using TorneMex.ECS.Components.Constants;
using TorneMex.ECS.Systems.EventBus;
using Unity.Entities;
using UnityEngine;
using VContainer;

namespace TorneMex.Game.Bridges.Player
{
    /// <summary>
    /// Hands the scope's SignalBus to PlayerHealthPublishSystem through the EventBusComponent
    /// singleton, and keeps the player's health from the events that system publishes.
    /// </summary>
    public sealed class PlayerHealthObserver : MonoBehaviour, IPlayerHealth
    {
        public float Current { get; private set; }
        public float Max { get; private set; }
        public bool IsDead { get; private set; }

        public event Action<float, float> OnHealthChanged;
        public event Action OnDied;

        private Entity _eventBusEntity;

        [Inject]
        public void Construct(SignalBus signalBus)
        {
            signalBus.Subscribe<PlayerHealthChangedEvent>(OnPlayerHealthChanged);

            // Added at container build, before the first world update, because the publish system
            // reads the singleton on every update.
            EntityManager em = World.DefaultGameObjectInjectionWorld.EntityManager;
            _eventBusEntity = em.CreateEntity();
            em.AddComponentData(_eventBusEntity, new EventBusComponent { EventBus = signalBus });
        }

        // The default world outlives the scene: the singleton goes with its scope's observer, so the
        // next Game scope's observer adds the only one.
        private void OnDestroy()
        {
            World world = World.DefaultGameObjectInjectionWorld;
            if (world != null && world.IsCreated) world.EntityManager.DestroyEntity(_eventBusEntity);
        }

        private void OnPlayerHealthChanged(PlayerHealthChangedEvent ev)
        {
            // The system publishes every frame; only a real change is passed on.
            if (ev.CurrentHealth != Current || ev.MaxHealth != Max)
            {
                Current = ev.CurrentHealth;
                Max = ev.MaxHealth;
                OnHealthChanged?.Invoke(Current, Max);
            }

            if (!ev.IsAlive && !IsDead)
            {
                IsDead = true;
                OnDied?.Invoke();
            }
        }
    }
}
