/*
 * Searches a configuration tree supplied by the caller instead of the one
 * LocalConfigurationTreeNodeSearcher loads from the workspace, reusing its traversal and matching;
 * every search returns the same root.
 */
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Trees;
using Codice.CM.Common;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    class ConfigurationTreeNodeSearcher : LocalConfigurationTreeNodeSearcher
    {
        public ConfigurationTreeNodeSearcher(
            WorkspaceInfo wkInfo,
            ConfigurationTreeNode root)
            : base(wkInfo)
        {
            mRoot = root;
        }

        protected override ConfigurationTreeNode GetRoot()
        {
            return mRoot;
        }

        ConfigurationTreeNode mRoot;
    }
}
