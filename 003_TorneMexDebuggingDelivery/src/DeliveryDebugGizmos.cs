using System.Collections.Generic;
using TorneMex.ECS.Systems.Effects.Delivery;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.InputSystem;

namespace TorneMex.Debugging.Delivery
{
    /// <summary>
    /// Singleton MonoBehaviour that draws the current frame's delivered hit volumes
    /// using Unity gizmos.
    /// </summary>
    /// <remarks>
    ///   - Each entry gets an ExpireTime = Time.time + Duration and stays alive
    ///     until it expires.
    /// </remarks>
    public sealed class DeliveryDebugGizmos : MonoBehaviour
    {
        // ── Gizmo colors ────────────────────────────────────────────────────────────

        /// <summary>Subtle orange for the AoE volume.</summary>
        private static readonly Color _aoeColor = new Color(1f, 0.3f, 0f, 0.6f);

        /// <summary>Line color for LOS and Line delivery.</summary>
        private static readonly Color _lineColor = new Color(0.3f, 0.8f, 1f, 0.8f);

        /// <summary>Chain segment color — yellow, drawn one gizmo per hop segment.</summary>
        private static readonly Color _chainColor = new Color(1f, 0.9f, 0.2f, 1f);

        /// <summary>Projectile sweep color — purple wire ray from start to end.</summary>
        private static readonly Color _projectileColor = new Color(0.8f, 0.2f, 1f, 0.8f);

        // ── Internal buffers ────────────────────────────────────────────────────────

        // AoE entries: (origin, radius, expire).
        private readonly List<AoeEntry> _aoe = new List<AoeEntry>();
        /// <summary>
        /// Scratch lists are reused on every consume so that no new list is allocated each time.
        /// </summary>
        private readonly List<AoeDebugEvent> _aoeScratch = new List<AoeDebugEvent>();

        // Chain segments: (from, to, expire)
        private readonly List<ChainEntry> _chain = new List<ChainEntry>();
        private readonly List<ChainSegmentDebug> _chainScratch = new List<ChainSegmentDebug>();

        // LOS / Line entries: (origin, direction, length, halfWidth, expire)
        private readonly List<LineEntry> _line = new List<LineEntry>();
        private readonly List<LineDebugEvent> _lineScratch = new List<LineDebugEvent>();

        // Projectile sweeps: (origin, direction, maxDistance, hitRadius, expire)
        private readonly List<ProjectileEntry> _projectile = new List<ProjectileEntry>();
        private readonly List<ProjectileDebugEvent> _projectileScratch = new List<ProjectileDebugEvent>();

        // Chain segments live this long.
        private const float ChainSegmentLifetime = 0.5f;

        private static DeliveryDebugGizmos _instance;

        // ── Lifecycle ───────────────────────────────────────────────────────────────

        private void Awake()
        {
            // The most recently woken component takes over the static slot.
            _instance = this;
        }

        private void Update()
        {
            // Consumed before the toggle, so switching off also drops this frame's events.
            ConsumePending();

            var keyboard = Keyboard.current;
            if (keyboard != null && keyboard[Key.F3].wasPressedThisFrame)
                ToggleGizmosShortcut();
        }

        private void OnDestroy()
        {
            // Only the instance currently held in _instance disposes the shared stream. A second
            // component that gets destroyed must not tear it down for the live one.
            if (_instance == this)
            {
                DeliveryDebugStream.Dispose();
                _instance = null;
            }
        }

        // ── Gizmo rendering ─────────────────────────────────────────────────────────

        private void OnDrawGizmos()
        {
            // When drawing is off, nothing is drawn and no expired entries are removed either.
            if (!DeliveryDebugStream.IsEnabled) return;

            // All four passes use one timestamp so expiry is judged the same way for every kind.
            float now = Time.time;

            DrawAoe(now);
            DrawLine(now);
            DrawChain(now);
            DrawProjectile(now);
        }

        // ── Auto-spawn ──────────────────────────────────────────────────────────────

        [RuntimeInitializeOnLoadMethod]
        private static void AutoSpawn()
        {
            // A component already placed in the scene is kept; only one gizmo object exists.
            if (_instance != null) return;

            var go = new GameObject(nameof(DeliveryDebugGizmos));
            DontDestroyOnLoad(go);
            go.AddComponent<DeliveryDebugGizmos>();
        }

        // ── Per-frame expiry + draw ────────────────────────────────────────────────

        private void ToggleGizmosShortcut()
        {
            // Switching off clears the lists below. Switching back on keeps nothing from before.
            DeliveryDebugStream.IsEnabled = !DeliveryDebugStream.IsEnabled;
            if (!DeliveryDebugStream.IsEnabled)
            {
                // Clear in-flight buffers so stale entries don't reappear
                // after re-enable.
                _aoe.Clear();
                _line.Clear();
                _chain.Clear();
                _projectile.Clear();
            }
        }

        /// <summary>
        /// Moves queued events out of the stream into the timed lists. Each ExpireTime is measured
        /// from the consume time, not from when the event was raised.
        /// </summary>
        private void ConsumePending()
        {
            float now = Time.time;

            // AoE.
            DeliveryDebugStream.ConsumeAoe(_aoeScratch);
            // The stream fills the reusable scratch list. Each event becomes one timed entry.
            foreach (var e in _aoeScratch)
            {
                _aoe.Add(new AoeEntry
                {
                    Origin = e.Origin,
                    Radius = e.Radius,
                    ExpireTime = now + e.Duration,
                });
            }
            // Scratch is emptied after copying so the next consume starts from an empty list.
            _aoeScratch.Clear();

            // LOS / Line.
            DeliveryDebugStream.ConsumeLine(_lineScratch);
            foreach (var e in _lineScratch)
            {
                _line.Add(new LineEntry
                {
                    Origin = e.Origin,
                    Direction = e.Direction,
                    Length = e.Length,
                    HalfWidth = e.HalfWidth,
                    ExpireTime = now + e.Duration,
                });
            }
            _lineScratch.Clear();

            // Chain segments (one entry per hop; all links of a chain expire
            // together at ChainSegmentLifetime).
            DeliveryDebugStream.ConsumeChainSegments(_chainScratch);
            // Chain events carry no duration of their own. Every hop gets the fixed
            // ChainSegmentLifetime, so links consumed together expire together, e.g. 0.5 s after
            // now.
            foreach (var e in _chainScratch)
            {
                _chain.Add(new ChainEntry
                {
                    From = e.From,
                    To = e.To,
                    ExpireTime = now + ChainSegmentLifetime,
                });
            }
            _chainScratch.Clear();

            // Projectile sweep.
            DeliveryDebugStream.ConsumeProjectile(_projectileScratch);
            foreach (var e in _projectileScratch)
            {
                _projectile.Add(new ProjectileEntry
                {
                    Origin = e.Origin,
                    Direction = e.Direction,
                    MaxDistance = e.MaxDistance,
                    HitRadius = e.HitRadius,
                    ExpireTime = now + e.Duration,
                });
            }
            _projectileScratch.Clear();
        }

        private void DrawAoe(float now)
        {
            Gizmos.color = _aoeColor;
            // Walk backwards so RemoveAt(i) only shifts entries already visited and no live entry
            // is skipped.
            for (int i = _aoe.Count - 1; i >= 0; i--)
            {
                var e = _aoe[i];
                // Strict less-than keeps an entry drawn while ExpireTime equals now, so a zero
                // Duration still shows in the pass where Time.time has not moved past the consume
                // time.
                if (e.ExpireTime < now)
                {
                    _aoe.RemoveAt(i);
                    continue;
                }

                Gizmos.DrawWireSphere(e.Origin, e.Radius);
            }
        }

        private void DrawLine(float now)
        {
            Gizmos.color = _lineColor;
            for (int i = _line.Count - 1; i >= 0; i--)
            {
                var e = _line[i];
                if (e.ExpireTime < now)
                {
                    _line.RemoveAt(i);
                    continue;
                }

                // Direction is flattened onto the X/Z plane before normalizing. A zero or purely
                // vertical direction has no length there, so normalizesafe falls back to +Z
                // instead of producing NaN.
                float3 unit = math.normalizesafe(
                    new float3(e.Direction.x, 0f, e.Direction.z),
                    new float3(0f, 0f, 1f));
                // Perpendicular offset axis in the X/Z plane: (-unit.z, 0, unit.x).
                float3 perp = new float3(-unit.z, 0f, unit.x);

                Vector3 origin = e.Origin;
                // Far end of the corridor, e.g. origin (0,0,0), unit (0,0,1) and Length 5 give
                // (0,0,5).
                Vector3 fwdEnd = origin + (Vector3)(unit * e.Length);
                // With HalfWidth 0 both long edges fall on the center line and the near and far
                // edges shrink to points.
                Vector3 halfWidthEdge = perp * e.HalfWidth;

                // Rectangle outline of the corridor (left, right, near edge,
                // far edge) plus the center line.
                Vector3 nearLeft = origin + halfWidthEdge;
                Vector3 nearRight = origin - halfWidthEdge;
                Vector3 farLeft = fwdEnd + halfWidthEdge;
                Vector3 farRight = fwdEnd - halfWidthEdge;

                Gizmos.DrawLine(nearLeft, farLeft);
                Gizmos.DrawLine(nearRight, farRight);
                Gizmos.DrawLine(nearLeft, nearRight);
                Gizmos.DrawLine(farLeft, farRight);
                Gizmos.DrawLine(origin, fwdEnd);
            }
        }

        private void DrawChain(float now)
        {
            Gizmos.color = _chainColor;
            for (int i = _chain.Count - 1; i >= 0; i--)
            {
                var e = _chain[i];
                if (e.ExpireTime < now)
                {
                    _chain.RemoveAt(i);
                    continue;
                }

                // Gizmo line per hop.
                Gizmos.DrawLine(e.From, e.To);
            }
        }

        private void DrawProjectile(float now)
        {
            Gizmos.color = _projectileColor;
            for (int i = _projectile.Count - 1; i >= 0; i--)
            {
                var e = _projectile[i];
                if (e.ExpireTime < now)
                {
                    _projectile.RemoveAt(i);
                    continue;
                }

                // Same X/Z flattening and +Z fallback as the line corridor, so any vertical part
                // of the projectile's direction is ignored.
                float3 unit = math.normalizesafe(
                    new float3(e.Direction.x, 0f, e.Direction.z),
                    new float3(0f, 0f, 1f));
                var start = (Vector3)e.Origin;
                var end = start + (Vector3)(unit * e.MaxDistance);
                Gizmos.DrawLine(start, end);

                // A non-positive HitRadius draws only the ray, with no end sphere.
                if (e.HitRadius > 0f)
                {
                    // Cap indicator at the far end.
                    Gizmos.DrawWireSphere(end, e.HitRadius);
                }
            }
        }

        // ── Internal entry types ────────────────────────────────────────────────────

        private struct AoeEntry { public float3 Origin; public float Radius; public float ExpireTime; }
        /// <summary>
        /// Entries are value types, so the local copy in each draw loop is never written back.
        /// Expiry is handled only by removal.
        /// </summary>
        private struct ChainEntry { public float3 From; public float3 To; public float ExpireTime; }
        private struct LineEntry { public float3 Origin; public float3 Direction; public float Length; public float HalfWidth; public float ExpireTime; }
        private struct ProjectileEntry { public float3 Origin; public float3 Direction; public float MaxDistance; public float HitRadius; public float ExpireTime; }
    }
}
