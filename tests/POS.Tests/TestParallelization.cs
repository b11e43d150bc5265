using Xunit;

// The hosts of the modules set process-wide state as the program does (the service locator, the
// menu manager), so one test runs at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
