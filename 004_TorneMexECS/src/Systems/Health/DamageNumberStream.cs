/*
 * Holds one persistent NativeQueue of damage-number events shared by all callers: Ensure creates
 * it, Writer hands jobs a parallel writer, TryDequeue drains it, and Dispose frees it.
 */
using Unity.Collections;
using Unity.Entities;
using UnityEngine;

namespace TorneMex.ECS.Systems.Health
{
    // Process-wide queue the damage jobs enqueue to; created lazily.
    public static class DamageNumberStream
    {
        private static NativeQueue<DamageNumberEvent> _queue;

        /// <summary>
        /// Clears the handle at subsystem registration so that a play session without a domain
        /// reload does not reuse a stale handle from an earlier session.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatic() => _queue = default;

        public static void Ensure()
        {
            if (!_queue.IsCreated)
                _queue = new NativeQueue<DamageNumberEvent>(Allocator.Persistent);
        }

        public static void Dispose()
        {
            if (_queue.IsCreated) _queue.Dispose();
        }

        public static NativeQueue<DamageNumberEvent>.ParallelWriter Writer()
            => _queue.AsParallelWriter();

        public static bool TryDequeue(out DamageNumberEvent ev)
        {
            if (_queue.IsCreated) return _queue.TryDequeue(out ev);
            ev = default;
            return false;
        }
    }
}
