// Stand-in for OperationsHandler of the client core (Codice.CM.WorkspaceServer), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class OperationsHandler
    {
        public static bool HasWorkspaceMergeChanges(WorkspaceInfo wkInfo)
        {
            // A merge in progress whose changes are in the workspace (not checked in nor undone yet).
            return Codice.CM.WorkspaceServer.DataStore.Merge.PendingMergeLinks.Get(wkInfo).Count > 0 &&
                WorkspaceContent.GetChanges(wkInfo, Codice.Client.Commands.WorkspaceStatusOptions.FindChanged |
                    Codice.Client.Commands.WorkspaceStatusOptions.FindLocallyDeleted |
                    Codice.Client.Commands.WorkspaceStatusOptions.FindPrivates).Exists(
                        change => change.ChangeTypes != ChangeTypes.Private);
        }
    }
}
