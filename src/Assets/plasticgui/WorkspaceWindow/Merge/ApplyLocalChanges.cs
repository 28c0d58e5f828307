/*
 * Builds the options for detecting locally moved items and runs the in-memory application of
 * workspace local changes for a find-merge. Settings come from one of two config sources: the GUI
 * client config when the flavor is Plastic and the platform is Windows, and the Plastic GUI config
 * otherwise. The enable check and the option values use the same choice of source, so the two
 * always agree. Merge-to merge types skip the calculation and get an empty result.
 */
using Codice.CM.Client.Gui;
using Codice.CM.Common;

using Codice.Client.Commands;
using Codice.Client.BaseCommands.Merge;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class ApplyLocalChanges
    {
        public static Codice.Client.BaseCommands.Merge.ApplyWorkspaceLocalChanges.ResultForFindMerge ApplyInMemoryForFindMerge(
            WorkspaceInfo wkInfo, EnumMergeType mergeType)
        {
            // Merge-to types return the empty result before any config is read or the workspace is
            // touched.
            if (MergeTypeClassifier.IsMergeTo(mergeType))
                return Codice.Client.BaseCommands.Merge.ApplyWorkspaceLocalChanges.ResultForFindMerge.Empty;

            // Stays null when moved calculation is off, and null is then passed on as the options.
            MovedMatchingOptions options = null;

            if (IsLocallyMovedCalculationEnabled(PlasticFlavor.Plastic))
                options = GetMovedMatchingOptionsFromGuiConfig(
                    PlasticFlavor.Plastic);

            return Codice.Client.BaseCommands.Merge.ApplyWorkspaceLocalChanges.ApplyInMemoryForFindMerge(
                wkInfo, options);
        }

        /// <summary>
        /// Returns null when the setting is off, so callers must check for null. The Gluon flavor
        /// never takes the Windows GUI client branch, because that branch requires Plastic.
        /// </summary>
        public static MovedMatchingOptions GetGluonMovedMatchingOptions()
        {
            if (!IsLocallyMovedCalculationEnabled(PlasticFlavor.Gluon))
                return null;

            return GetMovedMatchingOptionsFromGuiConfig(
                PlasticFlavor.Gluon);
        }

        public static MovedMatchingOptions GetMovedMatchingOptionsFromGuiConfig(PlasticFlavor plasticFlavor)
        {
            MovedMatchingOptions options = new MovedMatchingOptions();

            // Only Plastic on Windows reads GuiClientConfig. Every other case, including Gluon on
            // Windows, falls through to PlasticGuiConfig.
            if (plasticFlavor == PlasticFlavor.Plastic &&
                PlatformIdentifier.IsWindows())
            {
                GuiClientConfigData guiClientConfigData =
                    GuiClientConfig.Get().Configuration;

                options.AllowedChangesPerUnit = guiClientConfigData.AllowedChangesPerUnit;
                options.bBinMatchingOnlySameExtension =
                    guiClientConfigData.CommitMovedBinOnlySameExtension;
                options.bTxtMatchingOnlySameExtension =
                    guiClientConfigData.CommitMovedTxtOnlySameExtension;
                return options;
            }

            PlasticGuiConfigData plasticGuiConfigData =
                PlasticGuiConfig.Get().Configuration;

            options.AllowedChangesPerUnit = plasticGuiConfigData.AllowedChangesPerUnit;
            options.bBinMatchingOnlySameExtension =
                plasticGuiConfigData.CommitMovedBinOnlySameExtension;
            options.bTxtMatchingOnlySameExtension =
                plasticGuiConfigData.CommitMovedTxtOnlySameExtension;
            return options;
        }

        /// <summary>
        /// Uses the same source selection as GetMovedMatchingOptionsFromGuiConfig, so the flag and
        /// the options it guards are read from the same config.
        /// </summary>
        static bool IsLocallyMovedCalculationEnabled(PlasticFlavor plasticFlavor)
        {
            if (plasticFlavor == PlasticFlavor.Plastic &&
                PlatformIdentifier.IsWindows())
                return GuiClientConfig.Get().Configuration.
                    CommitCalculateManuallyMoved;

            return PlasticGuiConfig.Get().Configuration.
                CommitCalculateManuallyMoved;
        }
    }
}
