using Xunit;

// Mono 6.8 loads assemblies unreliably when test classes scan and load them on several threads at once.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
