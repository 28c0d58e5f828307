// Stand-in for TreeLoader of the client core (Codice.Client.GameUI.Trees), which is not part of this project.
using System;
using Codice.Client.Common.Tree;
using Codice.CM.Common;

namespace Codice.Client.GameUI.Trees
{
    public static class TreeLoader
    {
        public static GameUITreeContent GetHeadTree(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("tree loading is not stood in");
        }
    }
}
