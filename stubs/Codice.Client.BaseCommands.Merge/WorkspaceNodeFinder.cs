// Stand-in for WorkspaceNodeFinder of the client core (Codice.Client.BaseCommands.Merge): finds the items of a mount
// point in the workspace's loaded tree.
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.BaseCommands.Merge
{
    public class WorkspaceNodeFinder
    {
        public WorkspaceNodeFinder(WorkspaceInfo wkInfo, MountPointWithPath mount, IWorkspaceTreeHandler treeHandler)
        {
            mWkInfo = wkInfo;
        }

        public string FindPath(long itemId)
        {
            foreach (KeyValuePair<string, RevisionInfo> item in WorkspaceContent.GetLoadedTree(mWkInfo))
            {
                if (item.Value.ItemId == itemId)
                    return item.Key;
            }

            return null;
        }

        readonly WorkspaceInfo mWkInfo;
    }
}
