using Xunit;

namespace PlasticGui.Tests
{
    // Both collections change the process-wide configuration folder (PLASTIC_CONFIG_FOLDER) and Plastic.API,
    // so their tests run one at a time, apart from the others.
    [CollectionDefinition("ConfigFolder", DisableParallelization = true)]
    public class ConfigFolderCollection
    {
    }

    [CollectionDefinition("PlasticAPI", DisableParallelization = true)]
    public class PlasticApiCollection
    {
    }
}
