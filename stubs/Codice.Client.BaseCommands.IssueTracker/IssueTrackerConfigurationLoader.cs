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
            return LoadFrom(globalConfig, RepositorySpec.BuildFromNameAndResolvedServer(string.Empty, serverName), issueTrackerName);
        }

        public static IssueTrackerConfiguration LoadConfig(IGlobalConfig globalConfig, RepositorySpec repSpec, string issueTrackerName, bool bUseCache)
        {
            return LoadFrom(globalConfig, repSpec, issueTrackerName);
        }

        // An issue tracker is set up for a repository (or, with no repository name, for all the repositories of a
        // server) by its issuetrackers/<name>.conf file of the global configuration; none there, none set up.
        static IssueTrackerConfiguration LoadFrom(IGlobalConfig globalConfig, RepositorySpec repSpec, string issueTrackerName)
        {
            string file = globalConfig.GetGlobalConfigFileNameForRepository(
                repSpec, "issuetrackers", issueTrackerName + ".conf", false);
            return System.IO.File.Exists(file) ? new IssueTrackerConfiguration() : null;
        }
    }
}
