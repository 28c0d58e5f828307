// Stand-in for LocalChangesApplier of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class LocalChangesApplier
    {
        public LocalChangesApplierResult ApplyLocalChanges(List<ChangeInfo> changes, ChangeTypes typesToApply, bool bCheckLocks)
        {
            throw new NotSupportedException("ApplyLocalChanges is not stood in");
        }

        public LocalChangesApplier(WorkspaceInfo wkInfo, LocalChangesApplierMode applierMode)
        {
        }
    }
}
