/*
 * Enableable marker that changes state without a structural change.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Status
{
    public struct SlowedTag : IComponentData, IEnableableComponent { }
}
