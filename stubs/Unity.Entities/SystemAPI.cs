// Stand-in for Unity.Entities (Unity's ECS): SystemAPI (what Unity's source generators expand), working on the system that
// the world is creating or updating: time, singletons, component access, lookups and foreach queries.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;

namespace Unity.Entities
{
    /// <summary>Turns an element/parameter type into the value for one entity: RefRW/RefRO, EnabledRefRW,
    /// DynamicBuffer, Entity, or the component itself (the stored box or managed object).</summary>
    internal static class Access
    {
        static readonly ConcurrentDictionary<Type, (Type component, Func<Slot, object> make)> Makers = new();
        static object Rw<X>(Slot s) where X : struct, IComponentData => new RefRW<X>(s.Value);
        static object Ro<X>(Slot s) where X : struct, IComponentData => new RefRO<X>(s.Value);
        static object Buffer<X>(Slot s) where X : struct => new DynamicBuffer<X>((List<X>)s.Value);
        static object EnabledRw<X>(Slot s) where X : IEnableableComponent => new EnabledRefRW<X>(s);

        /// <summary>The component a value of type t stands for (the wrapped one for RefRW, buffers, enabled refs).</summary>
        static Type Target(Type t, out string maker)
        {
            var g = t.IsGenericType ? t.GetGenericTypeDefinition() : null;
            maker = g == typeof(RefRW<>) ? nameof(Rw) : g == typeof(RefRO<>) ? nameof(Ro) : g == typeof(DynamicBuffer<>) ? nameof(Buffer)
                : g == typeof(EnabledRefRW<>) ? nameof(EnabledRw) : null;
            return maker != null ? t.GetGenericArguments()[0] : t;
        }

        /// <summary>Called per entity and parameter: the component type and the maker are cached per type.</summary>
        public static object Make(World w, Entity e, Type t)
        {
            if (t == typeof(Entity)) return e;
            var (component, make) = Makers.GetOrAdd(t, k =>
            {
                var x = Target(k, out var name);
                return (x, name == null ? s => s.Value : (Func<Slot, object>)typeof(Access).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Static)
                    .MakeGenericMethod(x).CreateDelegate(typeof(Func<Slot, object>)));
            });
            return make(w.Store.Get(e, component));
        }

        public static T Get<T>(World w, Entity e) => (T)Make(w, e, typeof(T));

        /// <summary>Adds what a value of type t needs to the query: the component, present for enabled refs.</summary>
        public static void Require(QueryDesc q, Type t)
        {
            if (t == typeof(Entity)) return;
            var x = Target(t, out var maker);
            (maker == nameof(EnabledRw) ? q.Present : q.All).Add(x);
        }
    }

    public abstract class QueryEnumerableBase<TSelf, TItem> where TSelf : QueryEnumerableBase<TSelf, TItem>
    {
        internal QueryDesc Desc = new();
        internal World World = SystemState.Current.World;
        internal abstract TItem Make(Entity e);

        TSelf Add(List<Type> list, params Type[] types) { list.AddRange(types); return (TSelf)this; }
        public TSelf WithAll<A>() => Add(Desc.All, typeof(A));
        public TSelf WithAll<A, B>() => Add(Desc.All, typeof(A), typeof(B));
        public TSelf WithOptions(EntityQueryOptions options) { Desc.Options = options; return (TSelf)this; }

        public IEnumerator<TItem> GetEnumerator()
        {
            foreach (var e in World.Store.Match(Desc)) yield return Make(e);
        }
    }

    public sealed class QueryEnumerable<T1> : QueryEnumerableBase<QueryEnumerable<T1>, T1>
    {
        internal QueryEnumerable() { Access.Require(Desc, typeof(T1)); }
        internal override T1 Make(Entity e) => Access.Get<T1>(World, e);
        public WithEntity WithEntityAccess() => new() { Desc = Desc, World = World };
        public sealed class WithEntity : QueryEnumerableBase<WithEntity, (T1, Entity)>
        {
            internal override (T1, Entity) Make(Entity e) => (Access.Get<T1>(World, e), e);
        }
    }

    public sealed class QueryEnumerable<T1, T2> : QueryEnumerableBase<QueryEnumerable<T1, T2>, (T1, T2)>
    {
        internal QueryEnumerable() { Access.Require(Desc, typeof(T1)); Access.Require(Desc, typeof(T2)); }
        internal override (T1, T2) Make(Entity e) => (Access.Get<T1>(World, e), Access.Get<T2>(World, e));
        public WithEntity WithEntityAccess() => new() { Desc = Desc, World = World };
        public sealed class WithEntity : QueryEnumerableBase<WithEntity, (T1, T2, Entity)>
        {
            internal override (T1, T2, Entity) Make(Entity e) => (Access.Get<T1>(World, e), Access.Get<T2>(World, e), e);
        }
    }

    public static class SystemAPI
    {
        static World W => SystemState.Current.World;
        static EntityQuery Of<T>() => new(W, new QueryDesc { All = { typeof(T) } });

        public static QueryEnumerable<T1> Query<T1>() => new();
        public static QueryEnumerable<T1, T2> Query<T1, T2>() => new();
        public static EntityQueryBuilder QueryBuilder() => new(Collections.Allocator.Temp);

        public static T GetSingleton<T>() where T : struct, IComponentData => Of<T>().GetSingleton<T>();
        public static RefRW<T> GetSingletonRW<T>() where T : struct, IComponentData => Of<T>().GetSingletonRW<T>();
        public static void SetSingleton<T>(T value) where T : struct, IComponentData => Of<T>().SetSingleton(value);
        public static bool TryGetSingleton<T>(out T value) where T : struct, IComponentData => Of<T>().TryGetSingleton(out value);
        public static Entity GetSingletonEntity<T>() => Of<T>().GetSingletonEntity();
        public static bool TryGetSingletonEntity<T>(out Entity entity) => Of<T>().TryGetSingletonEntity<T>(out entity);
        /// <summary>
        /// isReadOnly is dropped here, so the buffer that comes back can still be written, unlike
        /// in Unity.
        /// </summary>
        public static DynamicBuffer<T> GetSingletonBuffer<T>(bool isReadOnly = false) where T : struct, IBufferElementData => Of<T>().GetSingletonBuffer<T>();

        public static T GetComponent<T>(Entity entity) where T : struct, IComponentData => W.EntityManager.GetComponentData<T>(entity);
        public static DynamicBuffer<T> GetBuffer<T>(Entity entity) where T : struct, IBufferElementData => W.EntityManager.GetBuffer<T>(entity);
        /// <summary>
        /// isReadOnly is ignored, so this lookup can still write components. In Unity, writing
        /// through a read-only lookup fails its safety checks.
        /// </summary>
        public static ComponentLookup<T> GetComponentLookup<T>(bool isReadOnly = false) where T : struct, IComponentData => new(W);

        public static class ManagedAPI
        {
            public static T GetSingleton<T>() where T : class, IComponentData => Of<T>().GetSingleton<T>();
        }
    }
}
