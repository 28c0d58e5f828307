// Stand-in for ApplyLocalChanges of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class ApplyLocalChanges
    {
        public enum Operation
        {
            UndoCheckout
        }

        public static LocalChangesApplierResult Apply(WorkspaceInfo wkInfo, List<ChangeInfo> changes, Operation operation)
        {
            throw new NotSupportedException("applying local changes is not stood in");
        }
    }
}
