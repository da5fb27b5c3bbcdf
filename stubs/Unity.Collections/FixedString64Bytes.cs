// Stand-in for Unity.Collections.FixedString64Bytes (Unity's fixed-size text value): up to 61 UTF-8 bytes held
// inline, so structs that hold one stay unmanaged.
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace Unity.Collections
{
    public struct FixedString64Bytes : IEquatable<FixedString64Bytes>
    {
        private const int Capacity = 61;

        [InlineArray(62)]
        private struct Bytes { private byte _b; }

        private ushort _length;
        private Bytes _bytes;

        public FixedString64Bytes(string source)
        {
            _length = 0;
            _bytes = default;
            int count = Encoding.UTF8.GetByteCount(source ?? "");
            if (count > Capacity)
                throw new ArgumentException($"'{source}' is {count} UTF-8 bytes; FixedString64Bytes holds at most {Capacity}.");
            _length = (ushort)Encoding.UTF8.GetBytes(source ?? "", _bytes);
        }

        public static implicit operator FixedString64Bytes(string s) => new(s);

        public bool Equals(FixedString64Bytes other)
        {
            ReadOnlySpan<byte> mine = _bytes, theirs = other._bytes;
            return mine[.._length].SequenceEqual(theirs[..other._length]);
        }

        public override bool Equals(object obj) => obj is FixedString64Bytes f && Equals(f);

        public override int GetHashCode()
        {
            ReadOnlySpan<byte> mine = _bytes;
            var h = new HashCode();
            h.AddBytes(mine[.._length]);
            return h.ToHashCode();
        }

        public override string ToString()
        {
            ReadOnlySpan<byte> mine = _bytes;
            return Encoding.UTF8.GetString(mine[.._length]);
        }
    }
}
