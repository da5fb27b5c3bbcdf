// Stand-in for Unity.Entities (Unity's ECS): references into component storage (RefRW/RefRO, enabled bits, DynamicBuffer)
// and the ComponentLookup/BufferLookup random-access views.
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Unity.Entities
{
    public readonly struct RefRW<T> where T : struct, IComponentData
    {
        readonly object _box;
        internal RefRW(object box) { _box = box; }
        public ref T ValueRW => ref Unsafe.Unbox<T>(_box);
        public ref readonly T ValueRO => ref Unsafe.Unbox<T>(_box);
    }

    public readonly struct RefRO<T> where T : struct, IComponentData
    {
        readonly object _box;
        internal RefRO(object box) { _box = box; }
        public ref readonly T ValueRO => ref Unsafe.Unbox<T>(_box);
    }

    public readonly struct EnabledRefRW<T> where T : IEnableableComponent
    {
        readonly Slot _slot;
        internal EnabledRefRW(Slot slot) { _slot = slot; }
        /// <summary>
        /// Write-only here; in Unity, ValueRW can also be read, and ValueRO gives the bit
        /// read-only.
        /// </summary>
        public bool ValueRW { set => _slot.Enabled = value; }
    }

    /// <summary>A view of an entity's buffer: changes go straight to the stored list.</summary>
    public readonly struct DynamicBuffer<T> where T : struct
    {
        readonly List<T> _list;
        internal DynamicBuffer(List<T> list) { _list = list; }
        public int Length => _list.Count;
        public bool IsEmpty => _list.Count == 0;
        public T this[int index] { get => _list[index]; set => _list[index] = value; }
        public int Add(T element) { _list.Add(element); return _list.Count - 1; }
        public void Clear() => _list.Clear();
        public List<T>.Enumerator GetEnumerator() => _list.GetEnumerator();
    }

    public struct ComponentLookup<T> where T : struct, IComponentData
    {
        World _world;
        internal ComponentLookup(World world) { _world = world; }
        Slot Find(Entity e) => _world.Store.Find(e, typeof(T));
        Slot Get(Entity e) => _world.Store.Get(e, typeof(T));
        public T this[Entity entity] { get => (T)Get(entity).Value; set => Get(entity).Value = value; }
        public bool HasComponent(Entity entity) => Find(entity) != null;
        public bool TryGetComponent(Entity entity, out T component)
        {
            var s = Find(entity);
            component = s != null ? (T)s.Value : default;
            return s != null;
        }
        public bool IsComponentEnabled(Entity entity) => Get(entity).Enabled;
        public void Update(ref SystemState state) => _world = state.World;
    }

    public struct BufferLookup<T> where T : struct, IBufferElementData
    {
        World _world;
        internal BufferLookup(World world) { _world = world; }
        public DynamicBuffer<T> this[Entity entity] => new((List<T>)_world.Store.Get(entity, typeof(T)).Value);
        public bool HasBuffer(Entity entity) => _world.Store.Find(entity, typeof(T)) != null;
        public void Update(ref SystemState state) => _world = state.World;
    }
}
