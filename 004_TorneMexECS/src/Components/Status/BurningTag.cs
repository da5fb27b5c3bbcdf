/*
 * Enableable marker that is switched on or off instead of being added or removed.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Status
{
    public struct BurningTag : IComponentData, IEnableableComponent { }
}
