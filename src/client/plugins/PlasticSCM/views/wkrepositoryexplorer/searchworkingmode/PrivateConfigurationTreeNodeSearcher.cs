/*
 * Searches the workspace tree including private items: it keeps the base local-configuration
 * search and only changes how a node's children are listed, loading them through the workspace
 * tree loader with its own filesystem reader.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Trees;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    internal class PrivateConfigurationTreeNodeSearcher : LocalConfigurationTreeNodeSearcher
    {
        private FsReader fsReader = new FsReader();

        internal PrivateConfigurationTreeNodeSearcher(WorkspaceInfo wkInfo) : 
            base(wkInfo)
        {
        }

        protected override List<ConfigurationTreeNode> GetChildren(
            string path,
            ConfigurationTreeNode node)
        {
            // The children come from the node's mount and the given path, with false passed as the
            // fourth argument.
            return WorkspaceTreeLoader.GetChildren(
                mWkInfo, node.Mount, path, false, fsReader);
        }
    }
}
