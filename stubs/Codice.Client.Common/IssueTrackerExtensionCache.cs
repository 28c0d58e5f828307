// Stand-in for IssueTrackerExtensionCache of the client core (Codice.Client.Common), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;
using Codice.Client.BaseCommands.IssueTracker;

namespace Codice.Client.Common
{
    public static class IssueTrackerExtensionCache
    {
        // Issue-tracker extensions are not stood in: no repository has one configured.
        public static IIssueTrackerExtension GetIssueTracker(IGlobalConfig globalConfig, RepositorySpec repSpec)
        {
            return null;
        }

        public static IIssueTrackerExtension GetIssueTracker(IGlobalConfig globalConfig, WorkspaceInfo wkInfo)
        {
            return GetIssueTracker(globalConfig, Codice.CM.WorkspaceServer.WorkspaceStore.GetRepositorySpec(wkInfo));
        }
    }
}
