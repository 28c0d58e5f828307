// Stand-in for LocalChangesApplier of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands
{
    public class LocalChangesApplier
    {
        public LocalChangesApplierResult ApplyLocalChanges(List<ChangeInfo> changes, ChangeTypes typesToApply, bool arg2)
        {
            LocalChangesApplierResult result = new LocalChangesApplierResult();

            foreach (ChangeInfo change in changes)
            {
                result.PendingChangesPaths.Add(change.Path);

                if (change.OldPath != null)
                    result.PendingChangesPaths.Add(change.OldPath);
            }

            return result;
        }

        public LocalChangesApplier(WorkspaceInfo wkInfo, LocalChangesApplierMode applierMode)
        {
        }
    }
}
