// Stand-in for ApplyWorkspaceLocalChanges of the client core (Codice.Client.Commands), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands;

namespace Codice.Client.Commands
{
    public static class ApplyWorkspaceLocalChanges
    {
        public static void ApplyForCheckin(WorkspaceInfo wkInfo, MovedMatchingOptions matchingOptions)
        {
            throw new NotSupportedException("ApplyForCheckin is not stood in");
        }

        public static LocalChangesApplierResult ApplyForShelve(WorkspaceInfo wkInfo, MovedMatchingOptions matchingOptions)
        {
            throw new NotSupportedException("ApplyForShelve is not stood in");
        }
    }
}
