// Stand-in for Unity.Mathematics (Unity's SIMD maths library): int2.
using System;

namespace Unity.Mathematics
{
    public struct int2 : IEquatable<int2>
    {
        public int x, y;

        public int2(int x, int y) { this.x = x; this.y = y; }

        public bool Equals(int2 o) => x == o.x && y == o.y;
        public override bool Equals(object o) => o is int2 i && Equals(i);
        public override int GetHashCode() => (int)math.hash(this);
        public override string ToString() => $"int2({x}, {y})";
    }
}
