/*
 * Reads and writes the Branch Explorer custom filter as three string entries in a configuration
 * file. The entries live in a section named after the workspace id, so each workspace keeps its
 * own filter. Saving sets all three entries and then writes the file once.
 */
using System;

using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public static class BranchExplorerSettings
    {
        const string BrExFilterBranchNamesSetting = "branchexplorer.customfilterbranchnames";
        const string BrExFilterSelectedBranchesSetting = "branchexplorer.customfilterselectedbranches";
        const string BrExFilterTypeSetting = "branchexplorer.customfiltertype";

        /// <summary>
        /// The section is looked up by the workspace GUID in string form. The returned Data carries
        /// the raw stored strings, and parsing them is left to the caller.
        /// </summary>
        public static Data GetBranchExplorerSettings(string configFile, Guid wkId)
        {
            ConfigurationSection properties = ConfigurationManager.GetSection(
                configFile, wkId.ToString());

            return new Data(
                properties.GetString(BrExFilterBranchNamesSetting),
                properties.GetString(BrExFilterSelectedBranchesSetting),
                properties.GetString(BrExFilterTypeSetting));
        }

        public static void SaveBranchExplorerSettings(
            string configFile, Guid wkId, Data data)
        {
            ConfigurationManager.SetEntry(
                configFile, wkId.ToString(),
                BrExFilterBranchNamesSetting, data.BrExFilterBranchName);

            ConfigurationManager.SetEntry(
                configFile, wkId.ToString(),
                BrExFilterSelectedBranchesSetting, data.BrExFilterSelectedBranches);

            ConfigurationManager.SetEntry(
                configFile, wkId.ToString(),
                BrExFilterTypeSetting, data.BrExFilterType);

            ConfigurationManager.Save(configFile);
        }

        /// <summary>
        /// Immutable holder for the three stored strings: the branch names text, the selected
        /// branch GUIDs and the filter type name.
        /// </summary>
        public class Data
        {
            public readonly string BrExFilterBranchName;
            public readonly string BrExFilterSelectedBranches;
            public readonly string BrExFilterType;

            public Data(
                string brExFilterBranchName,
                string brExFilterSelectedBranches,
                string brExFilterType)
            {
                BrExFilterBranchName = brExFilterBranchName;
                BrExFilterSelectedBranches = brExFilterSelectedBranches;
                BrExFilterType = brExFilterType;
            }
        }
    }
}
