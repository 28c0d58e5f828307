// Stand-in for OperationsHandler of the client core (Codice.CM.WorkspaceServer), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class OperationsHandler
    {
        public static bool HasWorkspaceMergeChanges(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("HasWorkspaceMergeChanges is not stood in");
        }
    }
}
