/*
 * Undoes shelved changes in a workspace. With no local paths to include, pathsToProceed goes
 * straight to UndoShelvedChanges with no skipped locks. Otherwise the changes at the local paths
 * are read and passed through ApplyLocalChanges for undo checkout. Their resulting paths, extended
 * with pathsToProceed, are then sent together with the skipped locks.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class UndoShelvedChanges
    {
        public static void Undo(
            WorkspaceInfo wkInfo,
            List<string> pathsToProceed,
            List<string> localPathsToInclude)
        {
            if (localPathsToInclude == null || localPathsToInclude.Count == 0)
            {
                Plastic.API.UndoShelvedChanges(wkInfo, pathsToProceed, null);
                return;
            }

            List<ChangeInfo> changes = Plastic.API.GetChanges(
                wkInfo, localPathsToInclude, WorkspaceStatusOptions.ReplaceLocalIds);

            LocalChangesApplierResult result = ApplyLocalChanges.Apply(
                wkInfo, changes, ApplyLocalChanges.Operation.UndoCheckout);

            // A null or empty pathsToProceed adds nothing to the list.
            if (pathsToProceed != null && pathsToProceed.Count > 0)
                result.PendingChangesPaths.AddRange(pathsToProceed);

            Plastic.API.UndoShelvedChanges(
                wkInfo, result.PendingChangesPaths, result.SkippedLocks);
        }
    }
}
