/*
 * Plain struct, not an ECS component, holding a world position and an amount.
 */
namespace TorneMex.ECS.Systems.Health
{
    public struct DamageNumberEvent
    {
        public Unity.Mathematics.float3 Position;
        public float Amount;
    }
}
