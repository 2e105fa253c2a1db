global using Xunit;

// One test at a time: the display's relay listens on a fixed port that every editor run connects to.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
