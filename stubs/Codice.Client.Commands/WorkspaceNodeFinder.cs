// Stand-in for WorkspaceNodeFinder of the client core (Codice.Client.Commands): finds items of a workspace's loaded tree.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.Commands
{
    public class WorkspaceNodeFinder
    {
        public WorkspaceNodeFinder(
            WorkspaceInfo wkInfo, MountPointWithPath mount, IWorkspaceTreeHandler wkTreeHandler)
        {
            mWkInfo = wkInfo;
        }

        public string FindCmPath(long itemId)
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
