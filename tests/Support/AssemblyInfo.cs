using Xunit;

// The host stand-in's services are process-wide, as the host's are: tests run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
