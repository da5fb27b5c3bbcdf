// Stand-in for Unity.Entities (Unity's ECS): entity queries (WithAll/WithDisabled/WithPresent, options),
// their builder, and singleton access through a query.
using System;
using System.Collections.Generic;
using System.Linq;
using Unity.Collections;

namespace Unity.Entities
{
    internal sealed class QueryDesc
    {
        public readonly List<Type> All = new(), Disabled = new(), Present = new();
        public EntityQueryOptions Options;

        public QueryDesc With(IEnumerable<ComponentType> types)
        {
            All.AddRange(types.Select(t => t.TypeIndex));
            return this;
        }

        /// <summary>
        /// Only IncludePrefab and IgnoreComponentEnabledState are read in this stub, so
        /// FilterWriteGroup has no effect. In Unity, FilterWriteGroup drops entities that carry
        /// write-group components the query does not name.
        /// </summary>
        bool Has(EntityQueryOptions o) => (Options & o) != 0;

        /// <summary>WithAll needs the component enabled, WithDisabled needs it disabled, WithPresent just present.
        /// Prefab entities only match when asked for.</summary>
        public bool Matches(Dictionary<Type, Slot> d)
        {
            if (!Has(EntityQueryOptions.IncludePrefab) && d.ContainsKey(typeof(Prefab)) && !All.Contains(typeof(Prefab))) return false;
            bool ignore = Has(EntityQueryOptions.IgnoreComponentEnabledState);
            foreach (var t in All) if (!d.TryGetValue(t, out var s) || !(s.Enabled || ignore)) return false;
            foreach (var t in Disabled) if (!d.TryGetValue(t, out var s) || s.Enabled && !ignore) return false;
            foreach (var t in Present) if (!d.ContainsKey(t)) return false;
            return true;
        }
    }

    public sealed class EntityQuery : IDisposable
    {
        internal readonly World World;
        internal readonly QueryDesc Desc;
        internal EntityQuery(World world, QueryDesc desc) { World = world; Desc = desc; }

        internal List<Entity> Entities() => World.Store.Match(Desc);
        public int CalculateEntityCount() => Entities().Count;
        public bool IsEmpty => Entities().Count == 0;
        public NativeArray<Entity> ToEntityArray(Allocator allocator) => new(Entities().ToArray(), allocator);
        public NativeArray<T> ToComponentDataArray<T>(Allocator allocator) where T : struct, IComponentData
            => new(Entities().Select(e => (T)World.Store.Get(e, typeof(T)).Value).ToArray(), allocator);

        public Entity GetSingletonEntity()
        {
            var list = Entities();
            if (list.Count != 1)
                throw new InvalidOperationException($"GetSingleton() needs exactly one entity matching the query ({string.Join(", ", Desc.All.Select(t => t.Name))}); found {list.Count}.");
            return list[0];
        }

        public bool TryGetSingletonEntity<T>(out Entity entity)
        {
            var list = Entities();
            entity = list.Count == 1 ? list[0] : Entity.Null;
            return list.Count == 1;
        }

        internal Slot SingletonSlot<T>() => World.Store.Get(GetSingletonEntity(), typeof(T));
        public T GetSingleton<T>() where T : IComponentData => (T)SingletonSlot<T>().Value;
        public RefRW<T> GetSingletonRW<T>() where T : struct, IComponentData => new(SingletonSlot<T>().Value);
        public void SetSingleton<T>(T value) where T : IComponentData => SingletonSlot<T>().Set(value);
        /// <summary>
        /// isReadOnly is ignored in this stub, so the buffer can still be written. In Unity, writes
        /// through a read-only buffer fail its safety checks.
        /// </summary>
        public DynamicBuffer<T> GetSingletonBuffer<T>(bool isReadOnly = false) where T : struct, IBufferElementData => new((List<T>)SingletonSlot<T>().Value);
        public bool TryGetSingleton<T>(out T value) where T : IComponentData
        {
            bool ok = TryGetSingletonEntity<T>(out var e);
            value = ok ? (T)World.Store.Get(e, typeof(T)).Value : default;
            return ok;
        }

        public void Dispose() { }
    }

    /// <summary>Fluent query description; Build makes the query for a system (or an EntityManager).</summary>
    public sealed class EntityQueryBuilder
    {
        internal readonly QueryDesc Desc = new();
        public EntityQueryBuilder(Allocator allocator) { }

        EntityQueryBuilder Add(List<Type> list, params Type[] types) { list.AddRange(types); return this; }
        public EntityQueryBuilder WithAll<T1>() => Add(Desc.All, typeof(T1));
        public EntityQueryBuilder WithAll<T1, T2>() => Add(Desc.All, typeof(T1), typeof(T2));
        public EntityQueryBuilder WithAll<T1, T2, T3>() => Add(Desc.All, typeof(T1), typeof(T2), typeof(T3));
        public EntityQueryBuilder WithDisabled<T1>() => Add(Desc.Disabled, typeof(T1));

        public EntityQuery Build(ref SystemState state) => new(state.World, Desc);
        /// <summary>The SystemAPI.QueryBuilder() form: builds for the system being created or updated.</summary>
        public EntityQuery Build() => new(SystemState.Current.World, Desc);
    }
}
