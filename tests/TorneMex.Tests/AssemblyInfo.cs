using Xunit;

// The engine stand-ins keep one frame loop, one default world and one set of live objects, as Unity does.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
