using TorneMex.Cards.Poker.Data;
using TorneMex.Cards.Spell.Data;
using TorneMex.Cards.Spell.Events;
using TorneMex.Core.Events;
using Unity.Entities;
using Unity.Mathematics;
using UnityEngine.Scripting;

namespace TorneMex.Cards.Spell.Logic
{
    /// <summary>
    /// Resolves the player position for the cast and plays the spell through the ECS pipeline;
    /// each effect then picks its spawn point (player position for Line/AoE delivery, aim point
    /// otherwise). Throwaway, no interface.
    /// </summary>
    public sealed class SpellCaster
    {
        private readonly IPlayerPositionProvider _positionProvider;
        private readonly SignalBus _signalBus;

        [Preserve]
        public SpellCaster(IPlayerPositionProvider positionProvider, SignalBus signalBus)
        {
            _positionProvider = positionProvider;
            _signalBus = signalBus;
        }

        /// <summary>
        /// Throws rather than silently dropping the cast when the ECS world or its command buffer
        /// system is missing.
        /// </summary>
        public void Cast(SpellCardSO card, float3 aim, double handStrength)
        {
            World world = World.DefaultGameObjectInjectionWorld;
            if (world == null || !world.IsCreated)
            {
                throw new System.InvalidOperationException("SpellCaster.Cast: default ECS world unavailable.");
            }

            EndSimulationEntityCommandBufferSystem ecbSystem =
                world.GetExistingSystemManaged<EndSimulationEntityCommandBufferSystem>();
            if (ecbSystem == null)
            {
                throw new System.InvalidOperationException(
                    "SpellCaster.Cast: EndSimulationEntityCommandBufferSystem unavailable.");
            }

            // Commands are played back at end of simulation, so spawned entities appear that
            // frame, not at once.
            EntityCommandBuffer ecb = ecbSystem.CreateCommandBuffer();
            EntityManager em = world.EntityManager;
            // The aim point is passed through, so the provider receives the same aim the effects
            // are resolved from.
            float3 playerPos = _positionProvider.GetPosition(aim);

            card.Play(ecb, em, aim, playerPos, _signalBus, (float)handStrength);
        }
    }
}
