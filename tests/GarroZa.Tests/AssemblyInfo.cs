// The add-in is reached through the static Globals.ThisAddIn and keeps its data under the
// process-wide ProgramData, so the tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
