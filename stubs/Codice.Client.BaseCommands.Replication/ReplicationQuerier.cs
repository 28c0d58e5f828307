// Stand-in for ReplicationQuerier of the client core (Codice.Client.BaseCommands.Replication), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Replication;

namespace Codice.Client.BaseCommands.Replication
{
    public static class ReplicationQuerier
    {
        public static ReplicationLogEntryInfo[] GetSortedReplicationLogsFromBranch(RepositoryInfo repInfo, long id)
        {
            throw new NotSupportedException("GetSortedReplicationLogsFromBranch is not stood in");
        }

        public static ReplicationLogEntryInfo[] GetSortedReplicationLogsFromRepository(RepositoryInfo repInfo)
        {
            throw new NotSupportedException("GetSortedReplicationLogsFromRepository is not stood in");
        }
    }
}
