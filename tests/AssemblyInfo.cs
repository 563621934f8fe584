// The forms and the stand-in servers share one display and one process: run the tests one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
