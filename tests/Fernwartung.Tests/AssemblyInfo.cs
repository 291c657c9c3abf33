using Xunit;

// Several parts keep settings in statics (RegistryStore's path, NumberConvert's byte order).
[assembly: CollectionBehavior(DisableTestParallelization = true)]
