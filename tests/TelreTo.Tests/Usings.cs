using Xunit;

// The app keeps its session in static Settings and one Application, as on a phone: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]
