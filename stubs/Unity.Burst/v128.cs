// Stand-in for Unity.Burst.Intrinsics.v128 (Burst's 128-bit SIMD value): two 64-bit halves, as IJobChunk's
// enabled mask uses it (bit i of ULong0/ULong1 = entity i / i+64 of the chunk).
namespace Unity.Burst.Intrinsics
{
    public struct v128
    {
        public ulong ULong0;
        public ulong ULong1;

        public v128(ulong a, ulong b) { ULong0 = a; ULong1 = b; }
    }
}
