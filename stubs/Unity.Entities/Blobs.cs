// Stand-in for Unity.Entities (Unity's ECS): blob assets. A reference is an id (so components holding it stay unmanaged)
// into a table of managed holders; Dispose removes the holder for every copy of the reference.
using System;
using System.Collections.Concurrent;
using System.Threading;
using Unity.Collections;

namespace Unity.Entities
{
    internal static class BlobTable
    {
        public sealed class Holder<T> { public T Value; }
        public static readonly ConcurrentDictionary<long, object> Items = new();
        static long _next;
        public static long Add(object holder)
        {
            long id = Interlocked.Increment(ref _next);
            Items[id] = holder;
            return id;
        }
    }

    public struct BlobAssetReference<T> : IDisposable where T : unmanaged
    {
        readonly long _id;
        internal BlobAssetReference(long id) { _id = id; }
        public bool IsCreated => _id != 0 && BlobTable.Items.ContainsKey(_id);
        public ref T Value => ref (BlobTable.Items.TryGetValue(_id, out var h) ? (BlobTable.Holder<T>)h : throw Gone()).Value;

        public void Dispose()
        {
            if (!BlobTable.Items.TryRemove(_id, out _)) throw Gone();
        }

        static InvalidOperationException Gone() => new("The BlobAssetReference is not created or was disposed.");
    }

    public struct BlobBuilder : IDisposable
    {
        sealed class Data { public object Root; }
        readonly Data _d;
        public BlobBuilder(Allocator allocator) { _d = new Data(); }

        public ref T ConstructRoot<T>() where T : unmanaged
        {
            var h = new BlobTable.Holder<T>();
            _d.Root = h;
            return ref h.Value;
        }

        /// <summary>Copies the root built so far into a new blob.</summary>
        public BlobAssetReference<T> CreateBlobAssetReference<T>(Allocator allocator) where T : unmanaged
            => new(BlobTable.Add(new BlobTable.Holder<T> { Value = (_d.Root as BlobTable.Holder<T> ?? throw new InvalidOperationException($"ConstructRoot<{typeof(T).Name}> was not called.")).Value }));

        public void Dispose() => _d.Root = null;
    }
}
