// Stand-in for Unity.Jobs.LowLevel.Unsafe (the job system's low-level API): the project imports the namespace
// (generated_source.cs) but calls nothing in it; this empty holder gives the namespace a type.
namespace Unity.Jobs.LowLevel.Unsafe
{
    public static class JobsUtility { }
}
