using Xunit;

// The printer stand-in keeps one device state per process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
