/*
 * Reads and writes per-workspace explorer view state in a configuration file: expanded and
 * selected paths, scroll offsets and two private-item flags. Values live in a section named by the
 * workspace's GUID string. Every getter fetches the section again, and every save method writes
 * its one value and then saves the whole file, so calls are not batched. Path lists are stored as
 * one string joined with ";" and turned back into a list on reading. Missing numeric and boolean
 * entries fall back to 0 and false.
 */
using System;
using System.Collections.Generic;

using Codice.Utils;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer
{
    public static class WorkspaceExplorerSettings
    {
        /// <summary>
        /// ConvertSetting.ToList turns the stored string back into a list using PATH_SEPARATOR, the
        /// same separator SaveExpandedPaths joins with.
        /// </summary>
        public static List<string> GetExpandedPaths(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile, wkId.ToString());
            return ConvertSetting.ToList(section.GetString(
                ExpandedPathsSetting), PATH_SEPARATOR);
        }

        public static List<string> GetSelectedPaths(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile, wkId.ToString());
            return ConvertSetting.ToList(section.GetString(
                SelectedPathsSetting), PATH_SEPARATOR);
        }

        public static double GetScrollXPosition(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile, wkId.ToString());
            // Returns 0 when the entry is absent.
            return section.GetDouble(ScrollXPositionSetting, 0);
        }

        public static double GetScrollYPosition(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile, wkId.ToString());
            return section.GetDouble(ScrollYPositionSetting, 0);
        }

        public static bool GetArePrivateItemsHidden(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile, wkId.ToString());
            // Defaults to false, so private items count as shown until the flag has been saved.
            return section.GetBool(ArePrivateItemsHiddenSetting, false);
        }

        public static bool GetExcludePrivateItemsSize(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile, wkId.ToString());
            return section.GetBool(ExcludePrivateItemsSizeSetting, false);
        }

        // Saving

        public static void SaveExpandedPaths(string configFile, Guid wkId, List<string> expandedPaths)
        {
            // Writes through ConfigurationManager.SetEntry using the section name rather than a
            // section object, then saves the file.
            ConfigurationManager.SetEntry(configFile, wkId.ToString(),
                ExpandedPathsSetting, ConvertSetting.ToString(expandedPaths, PATH_SEPARATOR));
            ConfigurationManager.Save(configFile);
        }

        public static void SaveSelectedPaths(string configFile, Guid wkId, List<string> selectedPaths)
        {
            ConfigurationManager.SetEntry(configFile, wkId.ToString(),
                SelectedPathsSetting, ConvertSetting.ToString(selectedPaths, PATH_SEPARATOR));
            ConfigurationManager.Save(configFile);
        }

        /// <summary>
        /// Each scroll axis is saved by its own call with its own file save, so saving both
        /// positions writes the file twice.
        /// </summary>
        public static void SaveScrollXPosition(string configFile, Guid wkId, double scrollXPosition)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile,
                wkId.ToString());
            section.SetDouble(ScrollXPositionSetting, scrollXPosition);
            ConfigurationManager.Save(configFile);
        }

        public static void SaveScrollYPosition(string configFile, Guid wkId, double scrollYPosition)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile,
                wkId.ToString());
            section.SetDouble(ScrollYPositionSetting, scrollYPosition);
            ConfigurationManager.Save(configFile);
        }

        public static void SaveArePrivateItemsHidden(
            string configFile, Guid wkId, bool arePrivateItemsHidden)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile,
                wkId.ToString());
            section.SetBool(ArePrivateItemsHiddenSetting, arePrivateItemsHidden);
            ConfigurationManager.Save(configFile);
        }

        public static void SaveExcludePrivateItemsSize(
            string configFile, Guid wkId, bool excludePrivateItemsSize)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(configFile,
                wkId.ToString());
            section.SetBool(ExcludePrivateItemsSizeSetting, excludePrivateItemsSize);
            ConfigurationManager.Save(configFile);
        }

        /// <summary>
        /// The Get and Save path methods must use the same separator, because each list is
        /// round-tripped through a single string.
        /// </summary>
        const string PATH_SEPARATOR = ";";

        /// <summary>
        /// Keys inside the per-workspace section; renaming one leaves values saved under the old
        /// key unread.
        /// </summary>
        const string ExpandedPathsSetting = "workspaceexplorer.expandedpaths";
        const string SelectedPathsSetting = "workspaceexplorer.selectedpaths";
        const string ScrollXPositionSetting = "workspaceexplorer.scrollxposition";
        const string ScrollYPositionSetting = "workspaceexplorer.scrollyposition";
        const string ArePrivateItemsHiddenSetting = "workspaceexplorer.areprivateitemshidden";
        const string ExcludePrivateItemsSizeSetting = "workspaceexplorer.excludeprivateitemssize";
    }
}
