/*
 * Finds the most recent replication source for a branch or a repository and collects candidate
 * server names. The branch's logs are tried first, and the repository's logs are used when the
 * branch is null or has none. The server list holds the sources from the logs in log order, then
 * the profile servers, with case-insensitive duplicates dropped. The method returns the source of
 * the last log entry, or null when there are no logs.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Replication
{
    public static class ReplicationSourcesQuerier
    {
        public static ReplicationSourceInfo GetLatestReplicationSource(
            RepositorySpec repSpec, BranchInfo branch, out List<string> sourceServers)
        {
            ReplicationLogEntryInfo[] replicationLogs = null;

            if (branch != null)
                replicationLogs = Plastic.API.GetSortedReplicationLogsFromBranch(
                    repSpec, branch);

            // This fallback also covers an empty result from the branch query.
            if (replicationLogs == null || replicationLogs.Length == 0)
                replicationLogs = Plastic.API.GetSortedReplicationLogsFromRepository(repSpec);

            List<string> resultSourceServers = new List<string>();
            foreach (ReplicationLogEntryInfo entry in replicationLogs)
            {
                AddToList(entry.Source.Server, resultSourceServers);
            }

            foreach (string profileServer in
                CmConnection.Get().GetProfileManager().GetProfileServers())
            {
                AddToList(profileServer, resultSourceServers);
            }

            sourceServers = resultSourceServers;

            // Even with no logs, sourceServers is still filled from the profile servers.
            if (replicationLogs.Length == 0)
                return null;

            // Takes the last entry of the array that the sorted-log query returned.
            return replicationLogs[replicationLogs.Length - 1].Source;
        }

        /// <summary>
        /// The duplicate check is a case-insensitive invariant comparison, and the first spelling
        /// is kept: adding "Srv:8087" and then "srv:8087" keeps only "Srv:8087".
        /// </summary>
        static void AddToList(string server, List<string> existingServers)
        {
            foreach (string alreadyInListServer in existingServers)
            {
                if (string.Compare(server, alreadyInListServer, System.StringComparison.InvariantCultureIgnoreCase) == 0)
                    return;
            }

            existingServers.Add(server);
        }
    }
}
