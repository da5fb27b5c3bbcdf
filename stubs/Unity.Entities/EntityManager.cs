// Stand-in for Unity.Entities (Unity's ECS): the entity store and EntityManager. Each entity keeps its components in a
// dictionary by type: unmanaged ones boxed (refs point into the box), managed ones as the object, buffers as a List<T>.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Unity.Entities
{
    internal sealed class Slot
    {
        public object Value;
        public bool Enabled = true;
        static readonly ConcurrentDictionary<Type, Action<object, object>> Copiers = new();
        static readonly MethodInfo CopyInfo = typeof(Slot).GetMethod(nameof(CopyInto), BindingFlags.NonPublic | BindingFlags.Static);
        static void CopyInto<T>(object dst, object src) where T : struct => Unsafe.Unbox<T>(dst) = (T)src;
        static readonly MethodInfo Clone = typeof(object).GetMethod("MemberwiseClone", BindingFlags.NonPublic | BindingFlags.Instance);

        public static object New(Type t) => typeof(IBufferElementData).IsAssignableFrom(t)
            ? Activator.CreateInstance(typeof(List<>).MakeGenericType(t)) : Activator.CreateInstance(t);

        /// <summary>Writes a value in place, so refs and buffers handed out earlier still see it.</summary>
        public void Set(object v)
        {
            if (ReferenceEquals(Value, v)) return;
            if (Value is IList list) { list.Clear(); foreach (var x in (IList)v) list.Add(x); }
            else if (Value != null && Value.GetType().IsValueType)
                Copiers.GetOrAdd(Value.GetType(), t => (Action<object, object>)CopyInfo.MakeGenericMethod(t).CreateDelegate(typeof(Action<object, object>)))(Value, v);
            else Value = v;
        }

        public Slot Copy() => new()
        {
            Enabled = Enabled,
            Value = Value is IList ? Activator.CreateInstance(Value.GetType(), Value)
                : Value.GetType().IsValueType ? RuntimeHelpers.GetObjectValue(Value) : Clone.Invoke(Value, null)
        };
    }

    internal sealed class EntityStore
    {
        readonly List<Dictionary<Type, Slot>> _comps = new() { null };
        readonly List<int> _versions = new() { 0 };
        readonly Stack<int> _free = new();

        public bool Exists(Entity e) => e.Index > 0 && e.Index < _comps.Count && _comps[e.Index] != null && _versions[e.Index] == e.Version;

        public Dictionary<Type, Slot> Of(Entity e) => Exists(e) ? _comps[e.Index]
            : throw new ArgumentException($"{e} does not exist (it was destroyed or never created).");

        public Entity Create()
        {
            int i = _free.Count > 0 ? _free.Pop() : _comps.Count;
            if (i == _comps.Count) { _comps.Add(null); _versions.Add(0); }
            _comps[i] = new Dictionary<Type, Slot>();
            return new Entity { Index = i, Version = ++_versions[i] };
        }

        public void Destroy(Entity e)
        {
            if (!Exists(e)) return;
            _comps[e.Index] = null;
            _free.Push(e.Index);
        }

        public Slot Find(Entity e, Type t) => Exists(e) && _comps[e.Index].TryGetValue(t, out var s) ? s : null;

        public Slot Get(Entity e, Type t) => Of(e).TryGetValue(t, out var s) ? s
            : throw new ArgumentException($"{e} has no component {t.Name}.");

        public Slot Add(Entity e, Type t, object value = null)
        {
            var d = Of(e);
            if (!d.TryGetValue(t, out var s)) d[t] = s = new Slot { Value = value ?? Slot.New(t) };
            else if (value != null) s.Set(value);
            return s;
        }

        /// <summary>
        /// Entities come back in index order across the whole store. Unity orders query results by
        /// archetype and chunk instead.
        /// </summary>
        public List<Entity> Match(QueryDesc q)
        {
            var list = new List<Entity>();
            for (int i = 1; i < _comps.Count; i++)
                if (_comps[i] != null && q.Matches(_comps[i])) list.Add(new Entity { Index = i, Version = _versions[i] });
            return list;
        }
    }

    public struct EntityArchetype
    {
        internal ComponentType[] Types;
    }

    public struct EntityManager
    {
        internal readonly World World;
        internal EntityManager(World world) { World = world; }
        internal EntityStore Store => World?.Store ?? throw new InvalidOperationException("EntityManager has no world.");

        public bool Exists(Entity entity) => World != null && World.IsCreated && Store.Exists(entity);

        public Entity CreateEntity(params ComponentType[] types)
        {
            var e = Store.Create();
            foreach (var t in types) Store.Add(e, t.TypeIndex);
            return e;
        }

        public Entity CreateEntity(EntityArchetype archetype) => CreateEntity(archetype.Types);
        public EntityArchetype CreateArchetype(params ComponentType[] types) => new() { Types = types };

        /// <summary>Copies every component, buffer and enabled bit; the copy is no prefab.</summary>
        public Entity Instantiate(Entity prefab)
        {
            var src = Store.Of(prefab);
            var e = Store.Create();
            var d = Store.Of(e);
            foreach (var kv in src) if (kv.Key != typeof(Prefab)) d[kv.Key] = kv.Value.Copy();
            return e;
        }

        public void DestroyEntity(Entity entity) => Store.Destroy(entity);

        public bool AddComponent<T>(Entity entity)
        {
            bool had = HasComponent<T>(entity);
            Store.Add(entity, typeof(T));
            return !had;
        }

        public bool AddComponentData<T>(Entity entity, T data) where T : IComponentData
        {
            bool had = HasComponent<T>(entity);
            Store.Add(entity, typeof(T), data);
            return !had;
        }

        public bool HasComponent<T>(Entity entity) => Store.Find(entity, typeof(T)) != null;
        public bool HasComponent(Entity entity, ComponentType type) => Store.Find(entity, type.TypeIndex) != null;

        public T GetComponentData<T>(Entity entity) where T : IComponentData => (T)Store.Get(entity, typeof(T)).Value;
        public void SetComponentData<T>(Entity entity, T data) where T : IComponentData => Store.Get(entity, typeof(T)).Set(data);

        public bool IsComponentEnabled<T>(Entity entity) where T : IEnableableComponent => Store.Get(entity, typeof(T)).Enabled;
        public void SetComponentEnabled<T>(Entity entity, bool value) where T : IEnableableComponent => Store.Get(entity, typeof(T)).Enabled = value;

        /// <summary>
        /// isReadOnly is ignored in this stub, so the returned buffer can still be written. In
        /// Unity, writing through a read-only buffer fails its safety checks.
        /// </summary>
        public DynamicBuffer<T> GetBuffer<T>(Entity entity, bool isReadOnly = false) where T : struct, IBufferElementData
            => new((List<T>)Store.Get(entity, typeof(T)).Value);
        public DynamicBuffer<T> AddBuffer<T>(Entity entity) where T : struct, IBufferElementData
            => new((List<T>)Store.Add(entity, typeof(T)).Value);

        public EntityQuery CreateEntityQuery(params ComponentType[] types) => new(World, new QueryDesc().With(types));
    }
}
