/*
 * Pairs a source and a destination with the outcome of one sync-status calculation. The worker
 * sets ReplicationSyncStatus on success or Error on failure, and the endpoints stay fixed after
 * construction.
 */
using Codice.CM.Common.Replication;
using System;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class SyncStatusToCalculate
    {
        public SyncReplicationSource Source { get { return mSource; } }
        public SyncReplicationTarget Destination { get { return mDestination; } }

        public ReplicationSyncStatus ReplicationSyncStatus;
        public Exception Error;

        public SyncStatusToCalculate(
            SyncReplicationSource source,
            SyncReplicationTarget destination)
        {
            mSource = source;
            mDestination = destination;
        }

        SyncReplicationSource mSource;
        SyncReplicationTarget mDestination;
    }
}
