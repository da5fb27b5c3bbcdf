/*
 * Holds one static, persistent queue of chain bounce events. Jobs write to it through Writer, a
 * consumer drains it with TryDequeue, and Ensure and Dispose create and free it.
 */
using TorneMex.ECS.Components.Delivery;
using Unity.Collections;
using UnityEngine;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    public static class ChainAudioStream
    {
        private static NativeQueue<ChainBounceEvent> _queue;

        /// <summary>
        /// Clearing the handle at subsystem registration keeps a handle left over from an earlier
        /// play session from looking created.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        private static void ResetStatic()
        {
            _queue = default;
        }

        public static void Ensure()
        {
            if (!_queue.IsCreated)
                _queue = new NativeQueue<ChainBounceEvent>(Allocator.Persistent);
        }

        public static void Dispose()
        {
            if (_queue.IsCreated)
                _queue.Dispose();
        }

        /// <summary>
        /// Call Ensure before this so the writer wraps a created queue.
        /// </summary>
        public static NativeQueue<ChainBounceEvent>.ParallelWriter Writer()
        {
            return _queue.AsParallelWriter();
        }

        /// <summary>
        /// Returns false with a default event when the queue is not created, so readers need no
        /// separate check.
        /// </summary>
        public static bool TryDequeue(out ChainBounceEvent ev)
        {
            if (_queue.IsCreated)
                return _queue.TryDequeue(out ev);

            ev = default;
            return false;
        }
    }
}
