// Stand-in for UnityEngine.Hash128: a 128-bit hash value.
namespace UnityEngine
{
    public readonly struct Hash128
    {
        readonly ulong _u64_0, _u64_1;
        public Hash128(ulong u64_0, ulong u64_1) { _u64_0 = u64_0; _u64_1 = u64_1; }
    }
}
