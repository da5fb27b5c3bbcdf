/*
 * Empty marker component; having it is the only data it carries.
 */
using Unity.Entities;

namespace TorneMex.ECS.Components.Xp
{
    public struct XpOrbTag : IComponentData { }
}
