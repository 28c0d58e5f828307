/*
 * Classifies configuration tree nodes for check display from their IsLoaded and IsChecked flags. A
 * node that is loaded but unchecked is Small, one that is not loaded but checked is Medium, and
 * every other node, null included, is Big. A directory's update mode is Automatic only when every
 * descendant at every depth is checked.
 */
using Codice.Client.Common.GameUI;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration
{
    public static class ConfigurationTreeNodeCheck
    {
        public enum Size
        {
            Small,
            Medium,
            Big,
        }

        /// <summary>
        /// A null node gives true, because GetDirectoryUpdateMode returns Automatic before
        /// IsUnloadedNode could dereference it.
        /// </summary>
        public static bool IsFullCheck(ConfigurationTreeNode configurationTreeNode)
        {
            return
                GetDirectoryUpdateMode(configurationTreeNode) == DirectoryUpdateMode.Automatic ||
                IsUnloadedNode(configurationTreeNode);
        }

        public static Size GetCheckSize(ConfigurationTreeNode configurationTreeNode)
        {
            if (configurationTreeNode == null)
                return Size.Big;

            if (IsUnloadedNode(configurationTreeNode))
                return Size.Small;

            if (IsLoadedNode(configurationTreeNode))
                return Size.Medium;

            return Size.Big;
        }

        public static DirectoryUpdateMode GetDirectoryUpdateMode(ConfigurationTreeNode configurationTreeNode)
        {
            if (configurationTreeNode == null)
                return DirectoryUpdateMode.Automatic;

            if (HasAllChildrenChecked(configurationTreeNode))
                return DirectoryUpdateMode.Automatic;

            return DirectoryUpdateMode.Manual;
        }

        /// <summary>
        /// A leaf returns true. The walk is depth-first and stops at the first unchecked
        /// descendant, and the node's own check is never looked at. Example: a folder whose child
        /// is checked but has an unchecked grandchild returns false.
        /// </summary>
        private static bool HasAllChildrenChecked(ConfigurationTreeNode configurationTreeNode)
        {
            if (configurationTreeNode == null)
                return false;

            if (!configurationTreeNode.HasChildren)
                return true;

            foreach(ConfigurationTreeNode child in configurationTreeNode.Children)
            {
                if (!child.IsChecked)
                    return false;

                if (!HasAllChildrenChecked(child))
                    return false;
            }
            return true;
        }

        private static bool IsUnloadedNode(ConfigurationTreeNode node)
        {
            return node.IsLoaded && !node.IsChecked;
        }

        private static bool IsLoadedNode(ConfigurationTreeNode node)
        {
            return
                !node.IsLoaded &&
                node.IsChecked;
        }
    }
}
