/*
 * Collects debug shapes for effect deliveries until a drawing consumer takes them. AoE, line and
 * projectile events go straight into managed pending lists when published. Chain segments are
 * written by jobs into a persistent NativeQueue, and DrainChainSegments moves them into their own
 * list. Each Consume method appends one pending list to the caller's list and clears it, so each
 * event is handed out once. The Publish methods do nothing while IsEnabled is false.
 */
using System.Collections.Generic;
using Unity.Collections;
using Unity.Mathematics;
using UnityEngine;

namespace TorneMex.ECS.Systems.Effects.Delivery
{
    /// <summary>
    /// Immutable record of one area hit: centre, radius and duration, passed to consumers exactly
    /// as published.
    /// </summary>
    public readonly struct AoeDebugEvent
    {
        public readonly float3 Origin;
        public readonly float Radius;
        public readonly float Duration;

        public AoeDebugEvent(float3 origin, float radius, float duration)
        {
            Origin = origin;
            Radius = radius;
            Duration = duration;
        }
    }

    /// <summary>
    /// Immutable record of a line-shaped delivery, holding the values given to PublishLine.
    /// </summary>
    public readonly struct LineDebugEvent
    {
        public readonly float3 Origin;
        public readonly float3 Direction;
        public readonly float Length;
        public readonly float HalfWidth;
        public readonly float Duration;

        public LineDebugEvent(float3 origin, float3 direction, float length, float halfWidth, float duration)
        {
            Origin = origin;
            Direction = direction;
            Length = length;
            HalfWidth = halfWidth;
            Duration = duration;
        }
    }

    /// <summary>
    /// Immutable record of a projectile delivery, holding the values given to PublishProjectile.
    /// </summary>
    public readonly struct ProjectileDebugEvent
    {
        public readonly float3 Origin;
        public readonly float3 Direction;
        public readonly float MaxDistance;
        public readonly float HitRadius;
        public readonly float Duration;

        public ProjectileDebugEvent(float3 origin, float3 direction, float maxDistance, float hitRadius, float duration)
        {
            Origin = origin;
            Direction = direction;
            MaxDistance = maxDistance;
            HitRadius = hitRadius;
            Duration = duration;
        }
    }

    public static class DeliveryDebugStream
    {
        /// <summary>
        /// Checked by the Publish methods and read by ChainDeliverySystem to decide whether its job
        /// queues chain segments.
        /// </summary>
        public static bool IsEnabled { get; set; }

        /// <summary>
        /// Jobs cannot add to managed lists, so chain segments reach ChainPending only through this
        /// native queue.
        /// </summary>
        private static NativeQueue<ChainSegmentDebug> _chainQueue;
        private static readonly List<AoeDebugEvent> AoePending = new List<AoeDebugEvent>();
        private static readonly List<LineDebugEvent> LinePending = new List<LineDebugEvent>();
        private static readonly List<ProjectileDebugEvent> ProjectilePending = new List<ProjectileDebugEvent>();
        private static readonly List<ChainSegmentDebug> ChainPending = new List<ChainSegmentDebug>();

        public static void Ensure()
        {
            if (_chainQueue.IsCreated) return;
            _chainQueue = new NativeQueue<ChainSegmentDebug>(Allocator.Persistent);
        }

        /// <summary>
        /// Frees the native queue and drops all undelivered events. Ensure must run again before
        /// ChainWriter is used.
        /// </summary>
        public static void Dispose()
        {
            if (_chainQueue.IsCreated) _chainQueue.Dispose();
            AoePending.Clear();
            LinePending.Clear();
            ProjectilePending.Clear();
            ChainPending.Clear();
        }

        public static void PublishAoe(float3 origin, float radius, float duration)
        {
            if (!IsEnabled) return;
            AoePending.Add(new AoeDebugEvent(origin, radius, duration));
        }

        public static void PublishLine(float3 origin, float3 direction, float length, float halfWidth, float duration)
        {
            if (!IsEnabled) return;
            LinePending.Add(new LineDebugEvent(origin, direction, length, halfWidth, duration));
        }

        public static void PublishProjectile(float3 origin, float3 direction, float maxDistance, float hitRadius, float duration)
        {
            if (!IsEnabled) return;
            ProjectilePending.Add(new ProjectileDebugEvent(origin, direction, maxDistance, hitRadius, duration));
        }

        /// <summary>
        /// Call Ensure first so the writer wraps a created queue.
        /// </summary>
        public static NativeQueue<ChainSegmentDebug>.ParallelWriter ChainWriter()
        {
            return _chainQueue.AsParallelWriter();
        }

        /// <summary>
        /// Returns at once if the queue was never created or has been disposed; otherwise it
        /// empties the queue in FIFO order into ChainPending.
        /// </summary>
        public static void DrainChainSegments()
        {
            if (!_chainQueue.IsCreated) return;
            while (_chainQueue.TryDequeue(out ChainSegmentDebug seg))
                ChainPending.Add(seg);
        }

        public static void ConsumeAoe(List<AoeDebugEvent> destination) => Drain(AoePending, destination);
        public static void ConsumeLine(List<LineDebugEvent> destination) => Drain(LinePending, destination);
        public static void ConsumeProjectile(List<ProjectileDebugEvent> destination) => Drain(ProjectilePending, destination);
        public static void ConsumeChainSegments(List<ChainSegmentDebug> destination) => Drain(ChainPending, destination);

        /// <summary>
        /// The destination keeps its earlier contents, and clearing the source lets the next frame
        /// start empty without reallocating.
        /// </summary>
        private static void Drain<T>(List<T> source, List<T> destination)
        {
            destination.AddRange(source);
            source.Clear();
        }
    }
}
