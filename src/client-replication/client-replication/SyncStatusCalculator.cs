/*
 * Computes replication sync status between a source and a destination on pool threads. Launch
 * raises a running counter and queues CalculateSyncStatus. That method resolves both repositories,
 * applies the destination's excluded branches as a filter, and stores either the status or the
 * exception in its SyncStatusToCalculate. Every finished item, successful or not, is appended to a
 * shared list, which GetCalculatedSyncs drains while GetRunningCalculateOperations reports pending
 * work.
 */
using System;
using System.Collections.Generic;
using System.Threading;

using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Replication;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class SyncStatusCalculator
    {
        public void Launch(
            SyncReplicationSource source,
            SyncReplicationTarget destination)
        {
            mLog.DebugFormat("Launch - Source:{0} Destination:{1}",
                source.Name, destination.Name);

            SyncStatusToCalculate data = new SyncStatusToCalculate(
                source, destination);

            // Raised before queueing, so a poller never reads zero for a pending calculation.
            IncrementRunningCalculateOperations();

            PlasticThreadPool.Run(CalculateSyncStatus, data);
        }

        /// <summary>
        /// Copies and clears under the lock, so each result is returned exactly once.
        /// </summary>
        public List<SyncStatusToCalculate> GetCalculatedSyncs()
        {
            lock (mCalculatedSyncs)
            {
                List<SyncStatusToCalculate> result =
                    new List<SyncStatusToCalculate>(mCalculatedSyncs);

                mCalculatedSyncs.Clear();

                return result;
            }
        }

        public bool HasCalculatedSyncs()
        {
            lock (mCalculatedSyncs)
            {
                return mCalculatedSyncs.Count > 0;
            }
        }

        public long GetRunningCalculateOperations()
        {
            return Interlocked.Read(ref mRunningThreads);
        }

        void CalculateSyncStatus(object state)
        {
            SyncStatusToCalculate data = (SyncStatusToCalculate)state;

            try
            {
                RepositoryInfo srcRepInfo =
                    SyncLoaderOperations.GetRepositoryInfoFromPeer(
                        data.Source);

                RepositoryInfo dstRepInfo =
                    SyncLoaderOperations.GetRepositoryInfoFromPeer(
                        data.Destination);

                // Only the destination gets the localhost rewrite; the source keeps its server as
                // looked up.
                dstRepInfo = SyncLoaderOperations.AdjustRepository(
                    dstRepInfo);

                // With no excluded branches, the filter stays null and the status is requested
                // unfiltered.
                BranchesFilter filter = null;

                if (data.Destination.ExcludedBranches.Count > 0)
                {
                    filter = new BranchesFilter();
                    filter.ExcludedBranches = data.Destination.ExcludedBranches;
                }

                data.ReplicationSyncStatus =
                    SyncLoaderOperations.GetReplicationSyncStatus(
                        srcRepInfo, dstRepInfo, filter);
            }
            catch (Exception ex)
            {
                data.Error = ex;
            }
            finally
            {
                // The item is added before the counter drops, so at zero all results are
                // collectable. A failed item has Error set and ReplicationSyncStatus null.
                lock (mCalculatedSyncs)
                {
                    mCalculatedSyncs.Add(data);
                }

                DecrementRunningCalculateOperations();

                mLog.DebugFormat("Calculated - Source:{0} Destination:{1}",
                    data.Source.Name,
                    data.Destination.Name);
            }
        }

        void IncrementRunningCalculateOperations()
        {
            Interlocked.Increment(ref mRunningThreads);
        }

        void DecrementRunningCalculateOperations()
        {
            Interlocked.Decrement(ref mRunningThreads);
        }

        /// <summary>
        /// Changed only through Interlocked.
        /// </summary>
        long mRunningThreads = 0;

        List<SyncStatusToCalculate> mCalculatedSyncs =
            new List<SyncStatusToCalculate>();

        static ILog mLog = LogManager.GetLogger("SyncStatusCalculator");
    }
}
