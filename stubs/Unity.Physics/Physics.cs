// Stand-in for Unity.Physics (Unity's ECS physics): the body components the bakers add, sphere colliders with collision
// filters, and trigger events (overlapping spheres whose filters match, one of them raising trigger events) handed to
// ITriggerEventsJob through SimulationSingleton.
using System.Collections.Generic;
using Unity.Entities;
using Unity.Jobs;
using Unity.Mathematics;

namespace Unity.Physics
{
    public struct PhysicsVelocity : IComponentData { }

    public struct MassProperties
    {
        public static readonly MassProperties UnitSphere = new();
    }

    /// <summary>
    /// Carries no data here, and CreateKinematic ignores its argument; Unity's CreateKinematic
    /// fills in zero inverse mass and zero inverse inertia.
    /// </summary>
    public struct PhysicsMass : IComponentData
    {
        /// <summary>A kinematic body: infinite mass and inertia.</summary>
        public static PhysicsMass CreateKinematic(MassProperties massProperties) => new();
    }

    public struct CollisionFilter
    {
        public uint BelongsTo;
        public uint CollidesWith;
        public int GroupIndex;

        /// <summary>A shared non-zero group decides alone (positive: always, negative: never); else the masks, both ways.</summary>
        public static bool IsCollisionEnabled(CollisionFilter a, CollisionFilter b)
            => a.GroupIndex != 0 && a.GroupIndex == b.GroupIndex ? a.GroupIndex > 0
                : (a.BelongsTo & b.CollidesWith) != 0 && (b.BelongsTo & a.CollidesWith) != 0;
    }

    public enum CollisionResponsePolicy : byte { RaiseTriggerEvents = 1 }

    public struct Material
    {
        public CollisionResponsePolicy CollisionResponse;
        public static readonly Material Default = new();
    }

    public struct SphereGeometry
    {
        public float3 Center;
        public float Radius;
    }

    public struct Collider
    {
        public SphereGeometry Sphere;
        public CollisionFilter Filter;
        public Material Material;
    }

    public static class SphereCollider
    {
        public static BlobAssetReference<Collider> Create(SphereGeometry geometry, CollisionFilter filter, Material material)
        {
            var builder = new BlobBuilder(Collections.Allocator.Temp);
            builder.ConstructRoot<Collider>() = new Collider { Sphere = geometry, Filter = filter, Material = material };
            return builder.CreateBlobAssetReference<Collider>(Collections.Allocator.Persistent);
        }
    }

    public struct PhysicsCollider : IComponentData
    {
        public BlobAssetReference<Collider> Value;
    }

    public struct TriggerEvent
    {
        public Entity EntityA;
        public Entity EntityB;
    }

    /// <summary>The simulation's results; here, this frame's trigger events.</summary>
    public struct SimulationSingleton : IComponentData
    {
        internal List<TriggerEvent> TriggerEvents;
    }

    public interface ITriggerEventsJob
    {
        void Execute(TriggerEvent triggerEvent);
    }

    public static class ITriggerEventJobExtensions
    {
        public static JobHandle Schedule<T>(this T job, SimulationSingleton simulation, JobHandle inputDeps) where T : struct, ITriggerEventsJob
        {
            inputDeps.Complete();
            foreach (var e in simulation.TriggerEvents.ToArray()) job.Execute(e);
            return default;
        }
    }
}

namespace Unity.Physics.Systems
{
    using Unity.Transforms;

    /// <summary>
    /// Here the group runs first in SimulationSystemGroup, so physics steps once per rendered
    /// frame; Unity puts PhysicsSystemGroup in FixedStepSimulationSystemGroup, which runs it at a
    /// fixed rate.
    /// </summary>
    [UpdateInGroup(typeof(SimulationSystemGroup), OrderFirst = true)]
    public class PhysicsSystemGroup : ComponentSystemGroup { }

    [UpdateInGroup(typeof(PhysicsSystemGroup))]
    public class PhysicsSimulationGroup : ComponentSystemGroup { }

    /// <summary>Finds this frame's trigger events: sphere colliders (centre and radius scaled by LocalTransform) that overlap.</summary>
    [UpdateInGroup(typeof(PhysicsSimulationGroup))]
    public struct TriggerEventsSystem : ISystem
    {
        List<TriggerEvent> _events;

        public void OnCreate(ref SystemState state)
        {
            _events = new List<TriggerEvent>();
            state.EntityManager.AddComponentData(state.EntityManager.CreateEntity(), new SimulationSingleton { TriggerEvents = _events });
        }

        public void OnUpdate(ref SystemState state)
        {
            _events.Clear();
            var bodies = new List<(Entity e, Collider c, float3 centre, float radius)>();
            foreach (var (collider, transform, e) in SystemAPI.Query<RefRO<PhysicsCollider>, RefRO<LocalTransform>>().WithEntityAccess())
            {
                if (!collider.ValueRO.Value.IsCreated) continue;
                var c = collider.ValueRO.Value.Value;
                var t = transform.ValueRO;
                bodies.Add((e, c, t.Position + math.rotate(t.Rotation, c.Sphere.Center * t.Scale), c.Sphere.Radius * t.Scale));
            }
            for (int i = 0; i < bodies.Count; i++)
            for (int j = i + 1; j < bodies.Count; j++)
            {
                var (a, b) = (bodies[i], bodies[j]);
                bool trigger = a.c.Material.CollisionResponse == CollisionResponsePolicy.RaiseTriggerEvents
                               || b.c.Material.CollisionResponse == CollisionResponsePolicy.RaiseTriggerEvents;
                float reach = a.radius + b.radius;
                if (trigger && CollisionFilter.IsCollisionEnabled(a.c.Filter, b.c.Filter) && math.distancesq(a.centre, b.centre) <= reach * reach)
                    _events.Add(new TriggerEvent { EntityA = a.e, EntityB = b.e });
            }
        }
    }
}
