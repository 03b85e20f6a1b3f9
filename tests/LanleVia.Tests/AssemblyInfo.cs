using Xunit;

// The tests share the process's settings, localization and message bus.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
