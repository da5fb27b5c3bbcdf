// Stand-in for Unity.Collections.NativeHashSet<T> (Unity's native hash set): a managed HashSet<T> shared by every
// copy of the struct.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeHashSet<T> : IDisposable where T : unmanaged, IEquatable<T>
    {
        private sealed class Store
        {
            public HashSet<T> Items;
            public bool Disposed;
        }

        private Store _store;

        public NativeHashSet(int initialCapacity, Allocator allocator)
        {
            _store = new Store { Items = new HashSet<T>(initialCapacity) };
        }

        /// <summary>False when the item was already in the set.</summary>
        public bool Add(T item) => Alive().Items.Add(item);

        public bool Contains(T item) => Alive().Items.Contains(item);

        public void Dispose()
        {
            Alive().Disposed = true;
            _store = null;
        }

        private Store Alive()
        {
            NativeCheck.Alive(_store, _store?.Disposed ?? false, "NativeHashSet");
            return _store;
        }
    }
}
