/*
 * Decides whether the workspace should be flagged as having newer changes in the repository. A
 * workspace with no loaded changeset (zero) or with pending merge links is never flagged.
 * Otherwise, overlapped items on the working branch flag it, and file conflicts are checked last.
 * The two early returns come first, so the overlap and conflict queries only run when neither
 * applies.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.WorkspaceServer.DataStore.IncomingChanges.StoreIncomingChanges;
using Codice.CM.Common.Mount;
using Codice.CM.Interfaces;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    /// <summary>
    /// Detects if changes newer than your loaded changeset are already present at the repository level
    /// that may affect the workspace content.
    /// </summary>
    public static class NewerChangesDetector
    {
        public static bool AreNewerChangesDetected(
            WorkspaceInfo wkInfo,
            BranchInfo workingBranchInfo)
        {
            if (OverlappedCalculator.GetLoadedChangeset(wkInfo) == 0)
                return false;

            if (HasPendingMerges(wkInfo))
                return false;

            if (OverlappedCalculator.HasOverlappedItems(
                    wkInfo, workingBranchInfo))
                return true;

            return FileConflicts.HasConflicts(wkInfo);
        }

        static bool HasPendingMerges(WorkspaceInfo wkInfo)
        {
            IOperationsHandler operationsHandler =
                CmConnection.Get().GetOperationsHandler();

            IDictionary<MountPoint, IList<PendingMergeLink>> pendingMergeLinks =
                operationsHandler.GetAllPendingMergeLinks(wkInfo);

            // A null dictionary and an empty one both count as no pending merges.
            return pendingMergeLinks != null && pendingMergeLinks.Count > 0;
        }
    }
}
