/*
 * Enableable marker toggled in place rather than added and removed.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Status
{
    public struct OiledTag : IComponentData, IEnableableComponent { }
}
