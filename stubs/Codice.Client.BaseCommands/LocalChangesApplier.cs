// Stand-in for LocalChangesApplier of the client core (Codice.Client.BaseCommands): local changes become pending
// changes; a move found by hand (a match) is recorded in the workspace.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class LocalChangesApplier
    {
        public LocalChangesApplierResult ApplyLocalChanges(List<ChangeInfo> changes, ChangeTypes typesToApply, bool bCheckLocks)
        {
            LocalChangesApplierResult result = new LocalChangesApplierResult();

            foreach (ChangeInfo change in changes)
            {
                if (mApplierMode == LocalChangesApplierMode.Default && change.OldPath != null &&
                    (typesToApply & change.ChangeTypes & ChangeTypes.MovedChanged) != 0)
                    Codice.CM.WorkspaceServer.WorkspaceContent.AddMove(mWkInfo, change.OldPath, change.Path);

                result.PendingChangesPaths.Add(change.Path);

                if (change.OldPath != null)
                    result.PendingChangesPaths.Add(change.OldPath);
            }

            return result;
        }

        public LocalChangesApplier(WorkspaceInfo wkInfo, LocalChangesApplierMode applierMode)
        {
            mWkInfo = wkInfo;
            mApplierMode = applierMode;
        }

        readonly WorkspaceInfo mWkInfo;
        readonly LocalChangesApplierMode mApplierMode;
    }
}
