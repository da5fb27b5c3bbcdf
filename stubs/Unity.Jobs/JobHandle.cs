// Stand-in for Unity.Jobs (Unity's job system): jobs run at once on the calling thread, in the order they are
// scheduled, so every handle is already complete.
namespace Unity.Jobs
{
    public struct JobHandle
    {
        public void Complete() { }

        public static JobHandle CombineDependencies(JobHandle job0, JobHandle job1) => default;
    }
}
