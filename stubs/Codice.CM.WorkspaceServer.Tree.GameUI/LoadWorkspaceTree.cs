// Stand-in for LoadWorkspaceTree of the client core (Codice.CM.WorkspaceServer.Tree.GameUI): the Gluon tree of the items a workspace has loaded under a path.
using System;

using Codice.CM.Common;
using Codice.Client.Common.GameUI;

namespace Codice.CM.WorkspaceServer.Tree.GameUI
{
    public static class LoadWorkspaceTree
    {
        public static ConfigurationTreeNode AsConfigurationTree(WorkspaceInfo wkInfo, string clientPath, bool bOnlyControlled)
        {
            return Codice.Client.GameUI.Trees.LocalTreeLoader.GetConfigurationTree(
                wkInfo, WorkspaceLoadedTree.GetServerPath(wkInfo, clientPath));
        }
    }
}
