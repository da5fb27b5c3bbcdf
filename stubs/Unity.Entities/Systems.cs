// Stand-in for Unity.Entities (Unity's ECS): ISystem, SystemState, SystemBase and ComponentSystemGroup. A group updates
// its members in order; a member updates only while enabled and while each RequireForUpdate query matches something.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Unity.Jobs;

namespace Unity.Entities
{
    public interface ISystem
    {
        void OnCreate(ref SystemState state) { }
        void OnUpdate(ref SystemState state) { }
        void OnDestroy(ref SystemState state) { }
    }

    /// <summary>One per system. The boxed ISystem struct lives here, so its fields persist between updates.</summary>
    public sealed class SystemState
    {
        static SystemState _current;
        internal static SystemState Current => _current ?? throw new InvalidOperationException("SystemAPI works only inside a system's OnCreate/OnUpdate.");
        internal readonly Type Type;
        internal readonly object Unmanaged;
        internal readonly ComponentSystemBase Managed;
        readonly List<EntityQuery> _required = new();

        internal SystemState(World world, Type type)
        {
            World = world; Type = type;
            if (type.IsValueType) Unmanaged = Activator.CreateInstance(type);
            else { Managed = (ComponentSystemBase)Activator.CreateInstance(type, true); Managed.State = this; }
        }

        public World World { get; }
        public WorldUnmanaged WorldUnmanaged => new(World);
        public EntityManager EntityManager => World.EntityManager;
        public JobHandle Dependency { get; set; }
        public bool Enabled { get; set; } = true;

        public void RequireForUpdate<T>() => _required.Add(GetEntityQuery(typeof(T)));
        public void RequireForUpdate(EntityQuery query) => _required.Add(query);
        public EntityQuery GetEntityQuery(params ComponentType[] types) => World.EntityManager.CreateEntityQuery(types);
        /// <summary>
        /// isReadOnly is ignored here, so the lookup still allows writes; Unity marks a read-only
        /// lookup so that writing through it fails under its safety checks.
        /// </summary>
        public ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData => new(World);
        public BufferLookup<T> GetBufferLookup<T>(bool isReadOnly = false) where T : struct, IBufferElementData => new(World);
        public ComponentTypeHandle<T> GetComponentTypeHandle<T>(bool isReadOnly = false) where T : struct, IComponentData => new(isReadOnly);

        void Run(Action<ComponentSystemBase> managed, Action<ISystem, SystemState> unmanaged)
        {
            var prev = _current;
            _current = this;
            try { if (Managed != null) managed(Managed); else unmanaged((ISystem)Unmanaged, this); }
            finally { _current = prev; }
        }

        internal void Create() => Run(m => m.InvokeCreate(), (s, st) => s.OnCreate(ref st));
        internal void Destroy() => Run(m => m.InvokeDestroy(), (s, st) => s.OnDestroy(ref st));
        internal void Update()
        {
            if (Enabled && _required.All(q => !q.IsEmpty)) Run(m => m.InvokeUpdate(), (s, st) => s.OnUpdate(ref st));
        }
    }

    public abstract class ComponentSystemBase
    {
        internal SystemState State;
        public EntityManager EntityManager => State.EntityManager;
        protected virtual void OnCreate() { }
        protected virtual void OnDestroy() { }
        protected abstract void OnUpdate();
        public void RequireForUpdate<T>() => State.RequireForUpdate<T>();
        internal void InvokeCreate() => OnCreate();
        internal void InvokeUpdate() => OnUpdate();
        internal void InvokeDestroy() => OnDestroy();
    }

    public abstract class SystemBase : ComponentSystemBase
    {
        public JobHandle Dependency { get => State.Dependency; set => State.Dependency = value; }
    }

    public class ComponentSystemGroup : SystemBase
    {
        internal readonly List<SystemState> Children = new();

        /// <summary>As Unity does, an exception in one member is logged and the others still update.</summary>
        protected override void OnUpdate()
        {
            foreach (var c in Children.ToArray())
                try { c.Update(); } catch (Exception e) { UnityEngine.Debug.LogException(e); }
        }

        /// <summary>OrderFirst members, then the rest, then OrderLast ones; inside each part UpdateBefore/UpdateAfter
        /// between members decide, ties by type name.</summary>
        internal void SortSystems()
        {
            static bool Before(Type a, Type b) => a.GetCustomAttributes<UpdateBeforeAttribute>().Any(x => x.SystemType == b)
                                                  || b.GetCustomAttributes<UpdateAfterAttribute>().Any(x => x.SystemType == a);
            var sorted = new List<SystemState>();
            foreach (var part in Children.GroupBy(s => World.GroupOf(s.Type) is var g && g.OrderFirst ? 0 : g.OrderLast ? 2 : 1).OrderBy(p => p.Key))
            {
                var left = part.OrderBy(s => s.Type.FullName, StringComparer.Ordinal).ToList();
                while (left.Count > 0)
                {
                    // When UpdateBefore/UpdateAfter form a cycle, this stub takes the first
                    // remaining member by type name and goes on; Unity reports a circular
                    // dependency instead.
                    var next = left.FirstOrDefault(s => !left.Any(o => o != s && Before(o.Type, s.Type))) ?? left[0];
                    sorted.Add(next);
                    left.Remove(next);
                }
            }
            Children.Clear();
            Children.AddRange(sorted);
        }
    }

    public class InitializationSystemGroup : ComponentSystemGroup { }
    public class SimulationSystemGroup : ComponentSystemGroup { }
    public class PresentationSystemGroup : ComponentSystemGroup { }
}
