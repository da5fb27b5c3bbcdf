/*
 * Enableable marker that flips state without adding or removing components.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Status
{
    public struct KnockbackedTag : IComponentData, IEnableableComponent { }
}
