// Stand-in for FileConflicts of the workspace server (Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges):
// whether files changed or deleted on disk have a newer revision on the head of the working branch.
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges
{
    public static class FileConflicts
    {
        public static bool HasConflicts(WorkspaceInfo wkInfo)
        {
            Server.RepositoryData repository = WorkspaceContent.GetRepository(wkInfo);
            Dictionary<string, RevisionInfo> head = repository.GetTree(repository.GetBranch(
                WorkspaceStore.GetBranchName(wkInfo)).Changeset).GetRevisionsByPath();

            foreach (ChangeInfo change in WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted))
            {
                RevisionInfo headRevision;
                if (!head.TryGetValue(WorkspaceContent.GetServerPath(wkInfo, change.Path), out headRevision) ||
                    headRevision.Id != change.RevInfo.Id)
                    return true;
            }

            return false;
        }
    }
}
