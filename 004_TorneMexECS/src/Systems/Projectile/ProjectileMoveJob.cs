/*
 * This job moves each projectile by Direction × Speed × DeltaTime. The code that schedules it must
 * set DeltaTime first.
 */
using TorneMex.ECS.Components.Projectile;
using Unity.Burst;
using Unity.Entities;
using Unity.Transforms;

namespace TorneMex.ECS.Systems.Projectile
{
    [BurstCompile]
    [WithAll(typeof(ProjectileTag))]
    internal partial struct ProjectileMoveJob : IJobEntity
    {
        public float DeltaTime;

        private void Execute(ref LocalTransform transform, in ProjectileMovementData movement)
        {
            // Direction is not normalized here, so its length scales the distance moved.
            transform.Position += movement.Direction * (movement.Speed * DeltaTime);
        }
    }
}
