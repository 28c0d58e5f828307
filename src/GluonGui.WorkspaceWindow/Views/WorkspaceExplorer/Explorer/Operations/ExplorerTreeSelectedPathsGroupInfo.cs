/*
 * Pairs explorer tree nodes with their full and workspace-relative paths, and folds a selection of
 * them into one SelectedPathsGroupInfo for callers to read. Get starts each "every selected" flag
 * at true and ANDs each node's result into it, ORs each "any" flag, and keeps a common name,
 * extension and path only while the nodes agree. The per-node checks look at whether the node is
 * private, at its revision info, at copy state from the API, at the status text from the
 * StatusLoader, and at the ignored and hidden-changes filters.
 */
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common.GameUI;

using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Items;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    /// <summary>
    /// The two-argument constructor leaves RelativePath null. The three-argument one derives
    /// FullPath from the workspace path and also sets RelativePath.
    /// </summary>
    public class ConfigurationTreeNodeWithFullPath
    {
        public readonly ConfigurationTreeNode Node;
        public readonly string RelativePath;
        public readonly string FullPath;

        public ConfigurationTreeNodeWithFullPath(
            ConfigurationTreeNode configurationTreeNode, string fullPath)
        {
            Node = configurationTreeNode;
            FullPath = fullPath;
        }

        public ConfigurationTreeNodeWithFullPath(
            ConfigurationTreeNode configurationTreeNode, string relativePath, string wkPath)
        {
            Node = configurationTreeNode;
            FullPath = GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.FullPath.Get(wkPath, relativePath);

            // Both null and empty give "/". Otherwise a leading '/' is added when missing, so
            // "a/b.txt" becomes "/a/b.txt".
            if (string.IsNullOrEmpty(relativePath))
            {
                RelativePath = "/";
                return;
            }
            RelativePath = relativePath.StartsWith("/") ? relativePath : "/" + relativePath;
        }
    }

    public static class ExplorerTreeSelectedPathsGroupInfo
    {
        public static SelectedPathsGroupInfo Get(
            WorkspaceInfo wkInfo,
            List<ConfigurationTreeNodeWithFullPath> selectedNodes,
            StatusLoader statusLoader)
        {
            var groupInfo = new SelectedPathsGroupInfo();

            // With no selection, or a first entry without a node, the default group info is
            // returned unchanged, with SelectedCount left at its default.
            if (selectedNodes.Count == 0 || selectedNodes[0] == null || selectedNodes[0].Node == null)
                return groupInfo;

            groupInfo.SelectedCount = selectedNodes.Count;
            // The "every" flags start true so that a single false node turns them false through
            // the &= in the loop.
            groupInfo.IsCheckedoutEverySelected = true;
            groupInfo.IsDirectoryEverySelected = true;
            groupInfo.IsCheckedinEverySelected = true;
            groupInfo.IsChangedEverySelected = true;

            var firstSelection = selectedNodes[0];

            groupInfo.FirstIsControlled = !(firstSelection.Node is PrivateConfigurationTreeNode);
            groupInfo.FirstIsDirectory = firstSelection.Node.IsDirectory;
            groupInfo.FilterInfo.CommonName = firstSelection.Node.Name;
            groupInfo.FilterInfo.CommonExtension = Path.GetExtension(firstSelection.Node.Name);
            // Uses an empty string when the first node was built without a relative path.
            groupInfo.FilterInfo.CommonFullPath = firstSelection.RelativePath ?? string.Empty;

            foreach (var selectedNode in selectedNodes)
            {
                groupInfo.IsAnyPrivateSelected |= selectedNode.Node is PrivateConfigurationTreeNode;
                groupInfo.IsDirectoryEverySelected &= selectedNode.Node.IsDirectory;
                groupInfo.IsCheckedinEverySelected &= IsCheckedIn(wkInfo, selectedNode, statusLoader);
                groupInfo.IsChangedEverySelected &= IsChanged(selectedNode, statusLoader);
                groupInfo.IsCheckedoutEverySelected &= IsCheckedOut(wkInfo, selectedNode);

                groupInfo.IsAnyDirectorySelected |= selectedNode.Node.IsDirectory;
                groupInfo.FilterInfo.IsAnyIgnoredSelected |= IsIgnored(selectedNode);
                groupInfo.FilterInfo.IsAnyHiddenChangedSelected |= IsHiddenChanged(selectedNode);

                // With a single selection, the common name, extension and path stay as the first
                // node set them.
                if (groupInfo.SelectedCount == 1)
                    continue;

                if (groupInfo.FilterInfo.CommonName != selectedNode.Node.Name)
                    groupInfo.FilterInfo.CommonName = null;

                if (groupInfo.FilterInfo.CommonExtension != Path.GetExtension(selectedNode.Node.Name))
                    groupInfo.FilterInfo.CommonExtension = null;

                if (groupInfo.FilterInfo.CommonFullPath != selectedNode.FullPath)
                    groupInfo.FilterInfo.CommonFullPath = null;
            }

            // The cut state comes from the static clipboard in MoveOperation, not from the
            // selection.
            groupInfo.HasCutItems = MoveOperation.HasCutItems;

            return groupInfo;
        }

        /// <summary>
        /// Only private nodes can count as ignored; for them the full path is matched against the
        /// ignored-files filter.
        /// </summary>
        static bool IsIgnored(ConfigurationTreeNodeWithFullPath node)
        {
            if (!(node.Node is PrivateConfigurationTreeNode))
                return false;

            IgnoredFilesFilter ignoredFilter = FilterManager.Get().GetIgnoredFilter();
            return ignoredFilter.IsIgnored(node.FullPath);
        }

        /// <summary>
        /// Only controlled nodes can count as hidden-changed, checked against the hidden-changes
        /// filter by full path.
        /// </summary>
        static bool IsHiddenChanged(ConfigurationTreeNodeWithFullPath node)
        {
            if (node.Node is PrivateConfigurationTreeNode)
                return false;

            HiddenChangesFilesFilter ignoredFilter = FilterManager.Get().GetHiddenChangesFilter();
            return ignoredFilter.IsHiddenChanged(node.FullPath);
        }

        /// <summary>
        /// Private nodes, nodes without revision info and checked-out nodes are not checked in. A
        /// controlled directory counts as checked in without further checks. A file also has to be
        /// neither copied nor shown with a changed status.
        /// </summary>
        static bool IsCheckedIn(WorkspaceInfo wkInfo, ConfigurationTreeNodeWithFullPath node, StatusLoader statusLoader)
        {
            if (node.Node is PrivateConfigurationTreeNode)
                return false;

            if (node.Node == null)
                return true;

            if (node.Node.RevInfo == null || node.Node.RevInfo.CheckedOut)
                return false;

            if (node.Node.IsDirectory)
                return true;

            // The returned value and the out flag are OR-ed, so either one being true makes the
            // file count as not checked in.
            bool bIsCopied = PlasticGui.Plastic.API.IsCopied(wkInfo, node.FullPath, 
                out bool bCopiedFlag);
            if (bIsCopied | bCopiedFlag)
                return false;

            if (IsStatusChanged(node, statusLoader))
                return false;

            return true;
        }

        /// <summary>
        /// True only for a controlled, not checked-out, non-directory node whose status text
        /// reports a change; directories never count as changed.
        /// </summary>
        static bool IsChanged(ConfigurationTreeNodeWithFullPath node, StatusLoader statusLoader)
        {
            if (node.Node is PrivateConfigurationTreeNode)
                return false;

            if (node.Node == null)
                return true;

            if (node.Node.RevInfo == null || node.Node.RevInfo.CheckedOut)
                return false;

            if (node.Node.IsDirectory)
                return false;

            if (!IsStatusChanged(node, statusLoader))
                return false;

            return true;
        }

        /// <summary>
        /// A controlled node counts as checked out when its revision is checked out or when either
        /// copy value from the API is true. A node without revision info never counts.
        /// </summary>
        static bool IsCheckedOut(WorkspaceInfo wkInfo, ConfigurationTreeNodeWithFullPath node)
        {
            if (node.Node is PrivateConfigurationTreeNode)
                return false;

            if (node.Node == null)
                return true;

            bool bIsCopied = PlasticGui.Plastic.API.IsCopied(wkInfo, node.FullPath,
                out bool bCopiedFlag);

            if (node.Node.RevInfo == null ||
                (!node.Node.RevInfo.CheckedOut && !bIsCopied && !bCopiedFlag))
            {
                return false;
            }

            return true;
        }

        static bool IsStatusChanged(ConfigurationTreeNodeWithFullPath node, StatusLoader statusLoader)
        {
            // A null loader gives an empty status, so no node counts as changed. The test is a
            // substring match against the localized "changed" text.
            string status = statusLoader == null ? string.Empty : statusLoader.GetStatusStr(node.Node);
            return status.Contains(
                PlasticLocalization.GetString(PlasticLocalization.Name.StatusChanged));
        }
    }
}
