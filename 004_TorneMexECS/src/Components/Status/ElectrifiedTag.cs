/*
 * Enableable marker; toggling it does not change the entity's archetype.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Status
{
    public struct ElectrifiedTag : IComponentData, IEnableableComponent { }
}
