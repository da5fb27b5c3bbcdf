// Stand-in for Unity.Collections.NativeArray<T> (Unity's native array): a managed T[] shared by every copy
// of the struct, as the native memory is; Dispose frees it for every copy.
using System;
using Unity.Jobs;

namespace Unity.Collections
{
    public struct NativeArray<T> : IDisposable where T : struct
    {
        private sealed class Store
        {
            public T[] Items;
            public int Start;
            public bool Disposed;
            public bool Owned;
        }

        private Store _store;
        private int _length;

        public NativeArray(int length, Allocator allocator)
        {
            if (length < 0) throw new ArgumentOutOfRangeException(nameof(length));
            _store = new Store { Items = new T[length], Owned = true };
            _length = length;
        }

        public NativeArray(T[] array, Allocator allocator) : this(array.Length, allocator)
        {
            Array.Copy(array, _store.Items, array.Length);
        }

        /// <summary>Stand-in API: an array that reads and writes storage[start .. start+length) in place
        /// (how a chunk's component array behaves); disposing it leaves the storage alone.</summary>
        public static NativeArray<T> View(T[] storage, int start, int length)
        {
            if (start < 0 || length < 0 || start + length > storage.Length) throw new ArgumentOutOfRangeException(nameof(length));
            return new NativeArray<T> { _store = new Store { Items = storage, Start = start }, _length = length };
        }

        public int Length => _length;

        public T this[int index]
        {
            get => Checked(index).Items[_store.Start + index];
            set => Checked(index).Items[_store.Start + index] = value;
        }

        private Store Checked(int index)
        {
            NativeCheck.Alive(_store, _store?.Disposed ?? false, "NativeArray");
            if ((uint)index >= (uint)_length) throw new IndexOutOfRangeException($"Index {index} is out of range of '{_length}' Length.");
            return _store;
        }

        public void Dispose()
        {
            NativeCheck.Alive(_store, _store?.Disposed ?? false, "NativeArray");
            _store.Disposed = true;
            if (_store.Owned) _store.Items = null;
            _store = null;
        }

        /// <summary>Jobs here finish when scheduled, so the array is freed at once.</summary>
        public JobHandle Dispose(JobHandle inputDeps)
        {
            inputDeps.Complete();
            Dispose();
            return default;
        }
    }
}
