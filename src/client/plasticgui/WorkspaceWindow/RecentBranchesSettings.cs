/*
 * Keeps a list of up to five branch GUIDs per workspace in a config file, newest first. The list
 * is stored as a semicolon-joined setting in the section named by the workspace id.
 */
using System;
using System.Collections.Generic;

using Codice.Utils;

namespace PlasticGui.WorkspaceWindow
{
    public static class RecentBranchesSettings
    {
        public static List<Guid> GetRecentBranches(string configFile, Guid wkId)
        {
            ConfigurationSection section = ConfigurationManager.GetSection(
                configFile, wkId.ToString());

            return ConvertSetting.ToGuidList(section.GetString(
                RecentBranchesSetting), SEPARATOR);
        }

        public static void SaveRecentBranch(string configFile, Guid wkId, Guid branchGuid)
        {
            var recentBranches = GetRecentBranches(configFile, wkId);

            // An existing GUID is moved to the front rather than repeated. Example: adding F to
            // [A,B,C,D,E] gives [F,A,B,C,D] after trimming, and adding C gives [C,A,B,D,E].
            if (recentBranches.Contains(branchGuid))
                recentBranches.Remove(branchGuid);

            recentBranches.Insert(0, branchGuid);

            if (recentBranches.Count > MAX_RECENT_BRANCHES)
                recentBranches.RemoveRange(
                    MAX_RECENT_BRANCHES, recentBranches.Count - MAX_RECENT_BRANCHES);

            ConfigurationManager.SetEntry(configFile,
                wkId.ToString(),
                RecentBranchesSetting,
                ConvertSetting.ToString(recentBranches, SEPARATOR));

            // Every save rewrites the entry and writes the whole config file.
            ConfigurationManager.Save(configFile);
        }

        const string RecentBranchesSetting = "recentbranches";
        const int MAX_RECENT_BRANCHES = 5;
        const string SEPARATOR = ";";
    }
}
