// Stand-in for IssueTrackerConfigurationLoader of the client core (Codice.Client.BaseCommands.IssueTracker), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.BaseCommands.Config;

namespace Codice.Client.BaseCommands.IssueTracker
{
    public static class IssueTrackerConfigurationLoader
    {
        public static IssueTrackerConfiguration LoadAllReposConfig(IGlobalConfig globalConfig, string serverName, string issueTrackerName, bool bUseCache)
        {
            throw new NotSupportedException("LoadAllReposConfig is not stood in");
        }

        public static IssueTrackerConfiguration LoadConfig(IGlobalConfig globalConfig, RepositorySpec repSpec, string issueTrackerName, bool bUseCache)
        {
            throw new NotSupportedException("LoadConfig is not stood in");
        }
    }
}
