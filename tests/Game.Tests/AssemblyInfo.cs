// The game's state is static (loggers, managers, the engine's frame): tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]
