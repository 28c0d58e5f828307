// Stand-in for WorkspaceStatusCmdImpl of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public class WorkspaceStatusCmdImpl
    {
        public List<ChangeInfo> GetChangeMatches(WorkspaceInfo wkInfo, string path, MovedMatchingOptions matchingOptions)
        {
            throw new NotSupportedException("GetChangeMatches is not stood in");
        }

        public WorkspaceStatusResult GetChanges(WorkspaceInfo wkInfo, WorkspaceStatusOptions statusOptions, MovedMatchingOptions matchingOptions)
        {
            throw new NotSupportedException("GetChanges is not stood in");
        }

        public WorkspaceStatusCmdImpl(ICmdNotifier notifier)
        {
        }

        public WorkspaceStatusResult GetChanges(
            WorkspaceInfo wkInfo, List<string> basePaths, WorkspaceStatusOptions options,
            MovedMatchingOptions matchingOptions, RecursionDepth depth)
        {
            throw new NotSupportedException("GetChanges is not stood in");
        }
    }
}
