using TorneMex.Core.Events;
using Unity.Entities;

namespace TorneMex.ECS.Systems.EventBus
{
    /// <summary>
    /// Managed singleton that hands the scope's SignalBus to systems.
    /// </summary>
    public class EventBusComponent : IComponentData
    {
        public SignalBus EventBus;
    }
}
