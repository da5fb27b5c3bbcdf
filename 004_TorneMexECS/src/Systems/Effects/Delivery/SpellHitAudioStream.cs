/*
 * Holds one static, persistent queue of spell projectile hit events. Parallel jobs write to it
 * through Writer, and main-thread code drains it one event at a time. Ensure must run before
 * Writer is used, and Dispose frees the queue.
 */
using TorneMex.ECS.Components.Projectile;
using Unity.Collections;
using UnityEngine;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    public static class SpellHitAudioStream
    {
        static NativeQueue<SpellProjectileHitEvent> _queue;

        /// <summary>
        /// Clears the handle at subsystem registration, so entering play mode without a domain
        /// reload starts with no queue.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.SubsystemRegistration)]
        static void ResetStatic() { _queue = default; }

        public static void Ensure()
        {
            if (!_queue.IsCreated) _queue = new NativeQueue<SpellProjectileHitEvent>(Allocator.Persistent);
        }

        public static void Dispose()
        {
            if (_queue.IsCreated) _queue.Dispose();
        }

        public static NativeQueue<SpellProjectileHitEvent>.ParallelWriter Writer() => _queue.AsParallelWriter();

        public static bool TryDequeue(out SpellProjectileHitEvent ev)
        {
            // Returns false instead of failing when the queue was never created or has been
            // disposed.
            if (_queue.IsCreated) return _queue.TryDequeue(out ev);
            ev = default;
            return false;
        }
    }
}
