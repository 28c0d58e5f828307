// Stand-in for ShelveBeforeSwitchOperations of the client core (Codice.Client.BaseCommands): the pending changes of a
// workspace go to a shelve that remembers the workspace and its branch, and are undone.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    /// <summary>
    /// Collects changed, deleted and moved paths (moves add their old path), shelves them tagged
    /// with the workspace id (none gives -1) and undoes them.
    /// </summary>
    public class ShelveBeforeSwitchOperations : IShelveBeforeSwitchOperations
    {
        public ShelveBeforeSwitchOperations(ICmdNotifier notifier)
        {
        }

        public List<string> ApplyLocalChanges(WorkspaceInfo wkInfo)
        {
            List<string> result = new List<string>();

            foreach (ChangeInfo change in Codice.CM.WorkspaceServer.WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted |
                WorkspaceStatusOptions.CalculateLocalMoves))
            {
                result.Add(change.Path);
                if (change.OldPath != null)
                    result.Add(change.OldPath);
            }

            return result;
        }

        public long ShelvePendingChanges(WorkspaceInfo wkInfo, List<string> logicalChangesAppliedToShelve)
        {
            if (logicalChangesAppliedToShelve.Count == 0)
                return -1;

            Codice.CM.Server.ShelveData shelve = Codice.CM.WorkspaceServer.WorkspaceOperations.Shelve(
                wkInfo, logicalChangesAppliedToShelve, AutomaticShelveComment.Comment);
            shelve.SwitchWorkspaceId = wkInfo.Id;
            return shelve.Info.ChangesetId;
        }

        public void UndoPendingChanges(WorkspaceInfo wkInfo, List<string> logicalChangesAppliedToShelve)
        {
            Codice.CM.WorkspaceServer.WorkspaceOperations.Undo(wkInfo, logicalChangesAppliedToShelve);
        }
    }
}
