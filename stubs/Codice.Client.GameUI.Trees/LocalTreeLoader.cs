// Stand-in for LocalTreeLoader of the client core (Codice.Client.GameUI.Trees), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.Client.Common.GameUI;

using Codice.CM.WorkspaceServer;

namespace Codice.Client.GameUI.Trees
{
    public static class LocalTreeLoader
    {
        public static TreeNode GetLocalTree(WorkspaceInfo wkInfo)
        {
            TreeNode result = new TreeNode();
            result.RevisionsByPath = WorkspaceContent.GetLoadedTree(wkInfo);
            return result;
        }

        public static ConfigurationTreeNode GetLocalConfigurationTree(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetLocalConfigurationTree is not stood in");
        }
    }
}
