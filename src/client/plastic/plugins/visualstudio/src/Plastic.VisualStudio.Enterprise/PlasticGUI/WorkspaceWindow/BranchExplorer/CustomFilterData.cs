/*
 * Holds a custom branch filter: the branch GUIDs, the filter type and the names text shown to the
 * user. It also moves the filter to and from the per-workspace settings. Built from selected
 * BranchInfo objects, it is stored as the names text, a comma-separated GUID list and the type's
 * enum name. Loading reverses this and returns null whenever the stored data cannot describe a
 * filter.
 */
using System;
using System.Collections.Generic;
using System.Text;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public class CustomFilterData
    {
        public List<Guid> Branches;
        public CustomFilterType CustomFilterType;
        public string BranchNamesText;

        /// <summary>
        /// Returns null when the names text or the type is blank, or when the GUID list is empty or
        /// has any entry that is not a GUID. A type name that does not parse falls back to Selected
        /// instead of failing.
        /// </summary>
        public static CustomFilterData LoadFromConfig(WorkspaceInfo wkInfo)
        {
            CustomFilterData result = new CustomFilterData();

            BranchExplorerSettings.Data settingsData =
                 BranchExplorerSettings.GetBranchExplorerSettings(
                     PlasticGuiConfig.GetConfigFile(), wkInfo.Id);

            result.BranchNamesText = settingsData.BrExFilterBranchName.Trim();
            if (string.IsNullOrEmpty(result.BranchNamesText))
                return null;

            string brExFilterType = settingsData.BrExFilterType.Trim();

            if (string.IsNullOrEmpty(brExFilterType))
                return null;

            try
            {
                result.CustomFilterType = (CustomFilterType)Enum.Parse(
                    typeof(CustomFilterType),
                    brExFilterType);
            }
            catch
            {
                result.CustomFilterType = CustomFilterType.Selected;
            }

            result.Branches = ParseGuidList(settingsData.BrExFilterSelectedBranches);

            if (result.Branches == null)
                return null;

            return result;
        }

        /// <summary>
        /// Passing null writes empty strings to all three entries, which makes the next
        /// LoadFromConfig return null at the names check.
        /// </summary>
        public static void StoreToConfig(CustomFilterData customFilterData, WorkspaceInfo wkInfo)
        {
            BranchExplorerSettings.SaveBranchExplorerSettings(
                PlasticGuiConfig.GetConfigFile(),
                wkInfo.Id, GetConfigData(customFilterData));
        }

        static BranchExplorerSettings.Data GetConfigData(CustomFilterData customFilterData)
        {
            if (customFilterData == null)
                return new BranchExplorerSettings.Data(
                    string.Empty, string.Empty, string.Empty);

            return new BranchExplorerSettings.Data(
                customFilterData.BranchNamesText,
                customFilterData.GetGuidList(),
                customFilterData.CustomFilterType.ToString());
        }

        /// <summary>
        /// Splits on commas only. A single malformed entry discards the whole list and returns
        /// null, as does an empty string.
        /// </summary>
        static List<Guid> ParseGuidList(string guidList)
        {
            if (string.IsNullOrEmpty(guidList))
                return null;

            List<Guid> result = new List<Guid>();

            string[] guidValues = guidList.Trim().Split(',');

            try
            {
                foreach (string guidValue in guidValues)
                    result.Add(new Guid(guidValue));
            }
            catch
            {
                return null;
            }

            return result;
        }

        /// <summary>
        /// Keeps the GUIDs and names in the order of the given branches.
        /// </summary>
        public CustomFilterData(
            IList<BranchInfo> branches,
            CustomFilterType type)
        {
            Branches = new List<Guid>();
            CustomFilterType = type;
            List<string> branchNames = new List<string>();

            foreach (BranchInfo branch in branches)
            {
                Branches.Add(branch.GUID);
                branchNames.Add(branch.BranchName);
            }

            BranchNamesText = GetSelectedBranchNamesText(branchNames);
        }

        /// <summary>
        /// Used only by LoadFromConfig, which fills the fields itself.
        /// </summary>
        CustomFilterData()
        {
        }

        /// <summary>
        /// Selected, or any other type, shows just the quoted names.
        /// </summary>
        public string GetDisplayText()
        {
            if (CustomFilterType == CustomFilterType.SelectedAndRelated)
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.SelectedBranchesAndRelated,
                    BranchNamesText);
            }

            if (CustomFilterType == CustomFilterType.PendingMergesSelected)
            {
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.SelectedBranchesAndPendingMerges,
                    BranchNamesText);
            }

            return BranchNamesText;
        }

        /// <summary>
        /// Quotes each name and joins them with commas: main and task1 become "main", "task1" with
        /// the quotes included. An empty list gives a pair of empty quotes.
        /// </summary>
        string GetSelectedBranchNamesText(List<string> branchNames)
        {
            return string.Format(
                "\"{0}\"",
                string.Join("\", \"", branchNames.ToArray()));
        }

        /// <summary>
        /// For example, two branches give their GUIDs joined by one comma with no spaces, the form
        /// ParseGuidList reads back.
        /// </summary>
        string GetGuidList()
        {
            StringBuilder info = new StringBuilder();

            for (int i = 0; i < Branches.Count; i++)
            {
                info.Append(Branches[i]);

                if (i < Branches.Count - 1)
                    info.Append(',');
            }

            return info.ToString();
        }
    }
}
