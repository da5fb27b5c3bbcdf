/*
 * Counts down each projectile's remaining lifetime by the frame delta after movement, and queues
 * expired projectiles for destruction through the end-of-simulation command buffer, so removal
 * happens at playback rather than inside the parallel job.
 */
using Unity.Burst;
using Unity.Entities;
using TorneMex.ECS.Components.Projectile;

namespace TorneMex.ECS.Systems.Projectile
{
    [UpdateInGroup(typeof(CombatSystemGroup))]
    [UpdateAfter(typeof(ProjectileMoveSystem))]
    [BurstCompile]
    public partial struct ProjectileLifetimeSystem : ISystem
    {
        public void OnCreate(ref SystemState state)
        {
            // Stops updates until the buffer singleton exists, since GetSingleton would otherwise
            // throw.
            state.RequireForUpdate<EndSimulationEntityCommandBufferSystem.Singleton>();
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            var ecbSingleton = SystemAPI.GetSingleton<EndSimulationEntityCommandBufferSystem.Singleton>();
            var ecb = ecbSingleton.CreateCommandBuffer(state.WorldUnmanaged);

            state.Dependency = new ProjectileLifetimeJob
            {
                DeltaTime = state.WorldUnmanaged.Time.DeltaTime,
                Ecb = ecb.AsParallelWriter()
            }.ScheduleParallel(state.Dependency);
        }
    }

    [BurstCompile]
    [WithAll(typeof(ProjectileTag))]
    internal partial struct ProjectileLifetimeJob : IJobEntity
    {
        public float DeltaTime;
        public EntityCommandBuffer.ParallelWriter Ecb;

        /// <summary>
        /// The chunk index is the sort key that makes parallel command playback order
        /// deterministic.
        /// </summary>
        private void Execute([ChunkIndexInQuery] int sortKey, Entity entity, ref ProjectileLifetimeData lifetime)
        {
            lifetime.Remaining -= DeltaTime;
            // Zero counts as expired; 0.01 minus 0.016 gives -0.006 and queues destruction.
            if (lifetime.Remaining <= 0f)
                Ecb.DestroyEntity(sortKey, entity);
        }
    }
}
