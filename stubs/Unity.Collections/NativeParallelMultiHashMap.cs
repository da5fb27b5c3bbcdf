// Stand-in for Unity.Collections.NativeParallelMultiHashMap (Unity's native multi-value hash map): a managed
// dictionary of value lists shared by every copy of the struct and by its ParallelWriter.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeParallelMultiHashMap<TKey, TValue> : IDisposable
        where TKey : unmanaged, IEquatable<TKey>
        where TValue : unmanaged
    {
        internal sealed class Store
        {
            public readonly Dictionary<TKey, List<TValue>> Items = new();
            public int Capacity;
            public int Count;
            public bool Disposed;

            public void Add(TKey key, TValue value)
            {
                if (!Items.TryGetValue(key, out var list)) Items[key] = list = new List<TValue>();
                list.Add(value);
                Count++;
                if (Count > Capacity) Capacity = Count;
            }
        }

        private Store _store;

        public NativeParallelMultiHashMap(int capacity, Allocator allocator)
        {
            _store = new Store { Capacity = capacity };
        }

        public bool IsCreated => _store != null && !_store.Disposed;

        /// <summary>The requested capacity; it grows when more values are added.</summary>
        public int Capacity => Alive().Capacity;

        public void Clear()
        {
            var s = Alive();
            s.Items.Clear();
            s.Count = 0;
        }

        public bool TryGetFirstValue(TKey key, out TValue item, out NativeParallelMultiHashMapIterator<TKey> it)
        {
            it = new NativeParallelMultiHashMapIterator<TKey> { key = key, next = 0 };
            return TryGetNextValue(out item, ref it);
        }

        public bool TryGetNextValue(out TValue item, ref NativeParallelMultiHashMapIterator<TKey> it)
        {
            if (Alive().Items.TryGetValue(it.key, out var list) && it.next < list.Count)
            {
                // A key's values come back in the order they were added; Unity's map promises no
                // order.
                item = list[it.next++];
                return true;
            }
            item = default;
            return false;
        }

        public ParallelWriter AsParallelWriter() => new() { _store = Alive() };

        public void Dispose()
        {
            Alive().Disposed = true;
            _store = null;
        }

        private Store Alive()
        {
            NativeCheck.Alive(_store, _store?.Disposed ?? false, "NativeParallelMultiHashMap");
            return _store;
        }

        public struct ParallelWriter
        {
            internal Store _store;

            public void Add(TKey key, TValue item)
            {
                NativeCheck.Alive(_store, _store?.Disposed ?? false, "NativeParallelMultiHashMap");
                // Here the writer raises Capacity as values arrive; Unity's ParallelWriter cannot
                // resize, so adding past capacity fails there.
                lock (_store) _store.Add(key, item);
            }
        }
    }

    /// <summary>Where a TryGetFirstValue/TryGetNextValue walk over one key's values stands.</summary>
    public struct NativeParallelMultiHashMapIterator<TKey> where TKey : unmanaged
    {
        internal TKey key;
        internal int next;
    }
}
