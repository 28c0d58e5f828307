// Stand-in for LoadWorkspaceTree of the client core (Codice.CM.WorkspaceServer.Tree.GameUI), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.Common.GameUI;

namespace Codice.CM.WorkspaceServer.Tree.GameUI
{
    public static class LoadWorkspaceTree
    {
        public static ConfigurationTreeNode AsConfigurationTree(WorkspaceInfo wkInfo, string clientPath, bool bOnlyControlled)
        {
            throw new NotSupportedException("AsConfigurationTree is not stood in");
        }
    }
}
