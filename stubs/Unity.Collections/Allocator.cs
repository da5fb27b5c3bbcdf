// Stand-in for Unity.Collections (Unity's native containers): allocator labels and the job-safety attributes,
// which change nothing here since the containers live in managed memory.
using System;

namespace Unity.Collections
{
    public enum Allocator
    {
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
    }

    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }

    internal static class NativeCheck
    {
        public static void Alive(object store, bool disposed, string what)
        {
            if (store == null) throw new InvalidOperationException($"The {what} has not been allocated.");
            if (disposed) throw new ObjectDisposedException(what, $"The {what} has been deallocated.");
        }
    }
}
