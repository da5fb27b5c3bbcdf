using Unity.Collections;
using Unity.Entities;
using TorneMex.ECS.Systems.Effects;

namespace TorneMex.ECS.Systems.Effects.Utils
{
    public static class DeliveryUtility
    {
        /// <summary>
        /// Collects components from request entities, destroys the request entities,
        /// and returns the collected components (each is the caller's responsibility to Dispose).
        /// </summary>
        public static NativeArray<T> CollectAndDestroy<T>(
            EntityQuery requestQuery,
            EntityCommandBuffer ecb)
            where T : unmanaged, IComponentData
        {
            // The request entities are only queued for destruction here, so their components can
            // still be read below. Destruction happens when the command buffer plays back.
            var entities = requestQuery.ToEntityArray(Allocator.Temp);
            for (int i = 0; i < entities.Length; i++)
            {
                ecb.DestroyEntity(entities[i]);
            }
            entities.Dispose();

            // This uses TempJob memory, so the caller must Dispose the returned array within four
            // frames.
            return requestQuery.ToComponentDataArray<T>(Allocator.TempJob);
        }
    }
}
