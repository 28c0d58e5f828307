// Stand-in for IssueTrackerExtensionCache of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.IssueTracker;

namespace Codice.Client.Common
{
    public static class IssueTrackerExtensionCache
    {
        public static IIssueTrackerExtension GetIssueTracker(IGlobalConfig globalConfig, RepositorySpec repSpec)
        {
            throw new NotSupportedException("GetIssueTracker is not stood in");
        }

        public static IIssueTrackerExtension GetIssueTracker(IGlobalConfig globalConfig, WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetIssueTracker is not stood in");
        }
    }
}
