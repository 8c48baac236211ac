using Xunit;

// The tests show windows and pump the one message loop of the process: they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
