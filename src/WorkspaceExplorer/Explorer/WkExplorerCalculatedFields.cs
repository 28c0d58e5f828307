/*
 * Bundles a configuration mode with the status loader and calculated sizes that go with it. Both
 * constructors are private, so the two factory methods are the only way to build one.
 * BuildForExplorerMode sets the status loader, but BuildForConfigurationMode leaves it null, so
 * GetStatusLoader returns null in configuration mode.
 */
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    public class WkExplorerCalculatedFields
    {
        public static WkExplorerCalculatedFields BuildForExplorerMode(
            StatusLoader statusLoader,
            CalculatedSizes calculatedSizes)
        {
            return new WkExplorerCalculatedFields(ConfigurationMode.Explorer,
                statusLoader, calculatedSizes);
        }

        public static WkExplorerCalculatedFields BuildForConfigurationMode(
            CalculatedSizes calculatedSizes)
        {
            return new WkExplorerCalculatedFields(ConfigurationMode.Configuration,
                calculatedSizes);
        }

        internal ConfigurationMode GetConfigurationMode()
        {
            return mConfigMode;
        }

        public StatusLoader GetStatusLoader()
        {
            return mStatusLoader;
        }

        public CalculatedSizes GetCalculatedSizes()
        {
            return mCalculatedSizes;
        }

        WkExplorerCalculatedFields(
        ConfigurationMode configMode,
        StatusLoader statusLoader,
        CalculatedSizes calculatedSizes)
        {
            mConfigMode = configMode;
            mStatusLoader = statusLoader;
            mCalculatedSizes = calculatedSizes;
        }

        /// <summary>
        /// Leaves mStatusLoader at its default of null.
        /// </summary>
        WkExplorerCalculatedFields(
        ConfigurationMode configMode,
        CalculatedSizes calculatedSizes)
        {
            mConfigMode = configMode;
            mCalculatedSizes = calculatedSizes;
        }

        ConfigurationMode mConfigMode;
        StatusLoader mStatusLoader;
        CalculatedSizes mCalculatedSizes;
    }
}
