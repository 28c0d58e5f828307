/*
 * Turns configuration tree nodes into the text shown in each column of the configuration view,
 * plus the node's check state. GetColumnText picks a per-column helper by matching the column
 * identifier against localized column titles. Some helpers read only the node. Status and size
 * also read the view's calculated fields, which may not be ready yet. ConfigurationTreeComparer
 * reuses GetNodeOwner so sorting matches the displayed owner text.
 */
using PlasticGui;

using Codice.Client.Common.GameUI;

using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using PlasticGui.Help;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration
{
    public static class ConfigurationTreeInfoView
    {
        /// <summary>
        /// columnIdentifier must be the localized column title. Any other value gives an empty
        /// cell.
        /// </summary>
        public static string GetColumnText(ConfigurationTreeNode node,
            WkExplorerCalculatedFields calculatedFields,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
                return GetNodeText(node);

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn))
                return GetNodeStatus(node, calculatedFields);

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
                return GetNodeSize(node, calculatedFields);

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
                return GetNodeChangeset(node);

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.LastEditedByColumn))
                return GetNodeOwner(node);

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
                return GetNodeDate(node);

            return string.Empty;
        }

        /// <summary>
        /// A node shows as checked when it is loaded or checked, so it is unchecked only when both
        /// flags are false.
        /// </summary>
        public static bool GetNodeChecked(ConfigurationTreeNode configurationTreeNode)
        {
            if (!configurationTreeNode.IsLoaded && !configurationTreeNode.IsChecked)
                return false;

            return true;
        }

        /// <summary>
        /// The name is built in two steps: first a note for an unresolved xlink, then a marker when
        /// the check differs from the loaded state.
        /// </summary>
        public static string GetNodeText(ConfigurationTreeNode node)
        {
            string text = node.Name;

            if (node.IsUnresolvedXlink)
            {
                text = string.Format(
                    "{0} ({1})",
                    text,
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.ConfigurationUnresolvedXlink,
                        node.Xlink.ChangesetGuid,
                        node.Xlink.RepSpec));
            }

            // Equal flags mean no pending change, so no marker is added. For example, "Assets"
            // loaded but unchecked becomes "Assets (unload)", and unloaded but checked becomes
            // "Assets (load)".
            if (node.IsLoaded == node.IsChecked)
                return text;

            if (node.IsLoaded && !node.IsChecked)
            {
                return string.Format("{0} ({1})", text, "unload");
            }

            if (!node.IsLoaded && node.IsChecked)
            {
                return string.Format("{0} ({1})", text, "load");
            }

            return text;
        }

        public static string GetNodeStatus(
            ConfigurationTreeNode node, WkExplorerCalculatedFields calculatedFields)
        {
            // The status column stays blank while the view is in Configuration mode.
            if (calculatedFields.GetConfigurationMode() == ConfigurationMode.Configuration)
                return string.Empty;

            StatusLoader statusLoader = calculatedFields.GetStatusLoader();
            // Status stays blank until a status loader is available.
            return statusLoader == null ? string.Empty : statusLoader.GetStatusStr(node);
        }

        public static string GetNodeSize(
            ConfigurationTreeNode node, WkExplorerCalculatedFields calculatedFields)
        {
            CalculatedSizes calculatedSizes = calculatedFields.GetCalculatedSizes();
            // Until sizes are calculated, every row shows the localized "Calculating" text instead
            // of a size.
            return calculatedSizes == null ?
                PlasticLocalization.GetString(PlasticLocalization.Name.Calculating) :
                calculatedSizes.GetSizeStr(node);
        }

        public static string GetNodeOwner(ConfigurationTreeNode node)
        {
            // Private nodes and nodes without revision info have no owner to show.
            if (node is PrivateConfigurationTreeNode)
                return string.Empty;

            if (node.RevInfo == null)
                return string.Empty;

            return PlasticGui.Plastic.API.GetUserName(
                node.RepSpec.Server, node.RevInfo.Owner);
        }

        public static string GetNodeChangeset(ConfigurationTreeNode node)
        {
            if (node is PrivateConfigurationTreeNode)
                return string.Empty;

            if (node.RevInfo == null)
                return string.Empty;

            // A changeset number of -1 shows as a blank cell.
            if (node.RevInfo.Changeset == -1)
                return string.Empty;

            return node.RevInfo.Changeset.ToString();
        }

        public static string GetNodeDate(ConfigurationTreeNode node)
        {
            // Nodes without revision info show their own timestamp, converted to local time.
            if (node.RevInfo == null)
                return node.Timestamp.ToLocalTime().ToString();

            // Nodes whose revision timestamp is DateTime.MinValue count as added and show no date.
            if (!IsAdded(node))
                return node.RevInfo.LocalTimeStamp.ToString();

            return string.Empty;
        }

        static bool IsAdded(ConfigurationTreeNode node)
        {
            return (node.RevInfo.LocalTimeStamp == System.DateTime.MinValue);
        }
    }
}
