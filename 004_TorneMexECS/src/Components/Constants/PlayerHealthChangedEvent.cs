/*
 * Health snapshot that PlayerHealthObserver receives through the SignalBus.
 */
namespace TorneMex.ECS.Components.Constants
{
    public struct PlayerHealthChangedEvent
    {
        public float CurrentHealth;
        public float MaxHealth;
        public bool IsAlive;
    }
}
