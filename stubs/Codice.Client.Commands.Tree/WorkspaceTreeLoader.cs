// Stand-in for WorkspaceTreeLoader of the client core (Codice.Client.Commands.Tree), which is not part of this project.
using System;
using Codice.CM.Common;

namespace Codice.Client.Commands.Tree
{
    public static class WorkspaceTreeLoader
    {
        public static TreeChangedNode UnsafeGetInternalChangedTree(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("tree loading is not stood in");
        }
    }
}
