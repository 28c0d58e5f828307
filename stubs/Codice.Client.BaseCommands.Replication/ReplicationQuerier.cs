// Stand-in for ReplicationQuerier of the client core (Codice.Client.BaseCommands.Replication): the replication
// logs the in-process store keeps of a repository, oldest first.
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands.Replication
{
    public static class ReplicationQuerier
    {
        public static ReplicationLogEntryInfo[] GetSortedReplicationLogsFromBranch(RepositoryInfo repInfo, long id)
        {
            List<ReplicationLogEntryInfo> logs = GetLogs(repInfo);
            return logs.FindAll(entry => entry.BranchId == id).ToArray();
        }

        public static ReplicationLogEntryInfo[] GetSortedReplicationLogsFromRepository(RepositoryInfo repInfo)
        {
            return GetLogs(repInfo).ToArray();
        }

        static List<ReplicationLogEntryInfo> GetLogs(RepositoryInfo repInfo)
        {
            return RepositoryServer.Get().GetRepository(repInfo.Server, repInfo.Name).GetReplicationLogs();
        }
    }
}
