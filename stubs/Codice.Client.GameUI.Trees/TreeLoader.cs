// Stand-in for TreeLoader of the client core (Codice.Client.GameUI.Trees), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Tree;

namespace Codice.Client.GameUI.Trees
{
    public static class TreeLoader
    {
        public static GameUITreeContent GetHeadTree(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("tree loading is not stood in");
        }

        public static ConfigurationTreeNode GetHeadConfigurationTree(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetHeadConfigurationTree is not stood in");
        }
    }
}
