// Stand-in for Unity.Burst.SharedStatic<T> (Burst's static slot shared by managed and compiled code): one boxed
// T per (T, context) pair; every copy of the handle reads and writes the same slot.
using System;
using System.Collections.Generic;

namespace Unity.Burst
{
    public readonly struct SharedStatic<T> where T : struct
    {
        private sealed class Slot { public T Value; }

        private static readonly Dictionary<Type, Slot> Slots = new();

        private readonly Slot _slot;

        private SharedStatic(Slot slot) { _slot = slot; }

        public ref T Data => ref _slot.Value;

        public static SharedStatic<T> GetOrCreate<TContext>()
        {
            lock (Slots)
            {
                if (!Slots.TryGetValue(typeof(TContext), out var slot)) Slots[typeof(TContext)] = slot = new Slot();
                return new SharedStatic<T>(slot);
            }
        }
    }
}
