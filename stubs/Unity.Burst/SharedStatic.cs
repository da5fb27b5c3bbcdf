// Stand-in for Unity.Burst.SharedStatic<T> (Burst's static slot shared by managed and compiled code): the project
// only creates its slot and reads or writes nothing in it, so the handle holds nothing.
namespace Unity.Burst
{
    public readonly struct SharedStatic<T> where T : struct
    {
        public static SharedStatic<T> GetOrCreate<TContext>() => default;
    }
}
