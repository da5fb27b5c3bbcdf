// Stand-in for Unity.Collections.NativeQueue<T> (Unity's native FIFO queue): a managed Queue<T> shared by every
// copy of the struct and by its ParallelWriter.
using System;
using System.Collections.Generic;

namespace Unity.Collections
{
    public struct NativeQueue<T> : IDisposable where T : struct
    {
        internal sealed class Store
        {
            public readonly Queue<T> Items = new();
            public bool Disposed;
        }

        private Store _store;

        /// <summary>
        /// The allocator is ignored; items always live in one managed queue.
        /// </summary>
        public NativeQueue(Allocator allocator) { _store = new Store(); }

        public bool IsCreated => _store != null && !_store.Disposed;

        public bool TryDequeue(out T item) => Alive().Items.TryDequeue(out item);

        public ParallelWriter AsParallelWriter() => new() { _store = Alive() };

        public void Dispose()
        {
            Alive().Disposed = true;
            _store = null;
        }

        private Store Alive()
        {
            NativeCheck.Alive(_store, _store?.Disposed ?? false, "NativeQueue");
            return _store;
        }

        public struct ParallelWriter
        {
            internal Store _store;

            public void Enqueue(T value)
            {
                NativeCheck.Alive(_store, _store?.Disposed ?? false, "NativeQueue");
                lock (_store.Items) _store.Items.Enqueue(value);
            }
        }
    }
}
