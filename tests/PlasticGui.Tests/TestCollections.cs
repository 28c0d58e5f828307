using Xunit;

// The tests share process-wide state (PlasticGui.Plastic.API, the PLASTIC_CONFIG_FOLDER variable,
// the console of the SemanticMerge tool): they run one after another.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PlasticGui.Tests
{
    /// <summary>
    /// These names must match the [Collection] attributes used by the test classes.
    /// </summary>
    [CollectionDefinition("ConfigFolder", DisableParallelization = true)]
    public class ConfigFolderCollection
    {
    }

    [CollectionDefinition("PlasticAPI", DisableParallelization = true)]
    public class PlasticApiCollection
    {
    }
}
