// Stand-in for UnityEngine.Gizmos: records every shape drawn (FrameRunner clears it and calls OnDrawGizmos each frame).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum GizmoKind { Line, WireSphere }

    public readonly record struct GizmoShape(GizmoKind Kind, Vector3 From, Vector3 To, float Radius);

    public static class Gizmos
    {
        // Set by the game; no recorded shape keeps its colour.
        public static Color color { set { } }

        // Stand-in API: what was drawn since the last Clear.
        public static readonly List<GizmoShape> Drawn = new();
        public static void Clear() => Drawn.Clear();

        public static void DrawLine(Vector3 from, Vector3 to) => Drawn.Add(new GizmoShape(GizmoKind.Line, from, to, 0f));

        public static void DrawWireSphere(Vector3 center, float radius) =>
            Drawn.Add(new GizmoShape(GizmoKind.WireSphere, center, center, radius));
    }
}
