// Stand-in for OverlappedCalculator of the workspace server (Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges):
// whether the head of the working branch changed or removed items of the loaded tree, or added files that were also
// added on disk.
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges
{
    public static class OverlappedCalculator
    {
        public static long GetLoadedChangeset(WorkspaceInfo wkInfo)
        {
            return WorkspaceContent.GetLoadedChangeset(wkInfo);
        }

        public static BranchInfo GetWorkingBranch(WorkspaceInfo wkInfo)
        {
            return WorkspaceContent.GetRepository(wkInfo).GetBranch(WorkspaceStore.GetBranchName(wkInfo));
        }

        public static bool HasOverlappedItems(WorkspaceInfo wkInfo, BranchInfo workingBranchInfo)
        {
            Dictionary<string, RevisionInfo> head = WorkspaceContent.GetRepository(wkInfo).
                GetTree(workingBranchInfo.Changeset).GetRevisionsByPath();

            foreach (KeyValuePair<string, RevisionInfo> loaded in WorkspaceContent.GetLoadedTree(wkInfo))
            {
                RevisionInfo headRevision;
                if (!head.TryGetValue(loaded.Key, out headRevision) || headRevision.Id != loaded.Value.Id)
                    return true;
            }

            foreach (ChangeInfo change in WorkspaceContent.GetChanges(
                wkInfo, WorkspaceStatusOptions.FindPrivates))
            {
                if (head.ContainsKey(WorkspaceContent.GetServerPath(wkInfo, change.Path)))
                    return true;
            }

            return false;
        }
    }
}
