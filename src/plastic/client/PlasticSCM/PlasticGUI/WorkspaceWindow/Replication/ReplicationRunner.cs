/*
 * Replicates a list of branches one after another on a background thread and drives the window's
 * replication progress. Replicate stores the list and calls ReplicatePendingBranches, which runs
 * one DirectReplicationOperation per entry from the current index to the end. A polling delegate
 * reports the current entry's status and position, and a final delegate ends progress and
 * refreshes views. Skip, Retry and the encryption handler all restart that loop from the shared
 * index, so the list, the index and the current operation persist between runs. The helpers read
 * and write the index and entries under a lock on the list.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands.Replication;
using Codice.Client.Common.Encryption;
using Codice.Client.Common.Threading;
using Codice.CM.Common.Replication;
using Codice.LogWrapper;

namespace PlasticGui.WorkspaceWindow.Replication
{
    public class ReplicationRunner : IReplicationOperation
    {
        /// <summary>
        /// isLaunchedFromSyncView decides whether the sync view is refreshed after a successful
        /// run.
        /// </summary>
        public ReplicationRunner(IWorkspaceWindow window, bool isLaunchedFromSyncView)
        {
            mWindow = window;
            mIsLaunchedFromSyncView = isLaunchedFromSyncView;
        }

        /// <summary>
        /// Cancel goes to the operation that is running; before the first one is created, it does
        /// nothing.
        /// </summary>
        public void Cancel()
        {
            if (mReplicationOperation == null)
                return;

            mReplicationOperation.Cancel();
        }

        /// <summary>
        /// Moves the shared index past the current entry and restarts the loop from the next one.
        /// </summary>
        public void Skip()
        {
            IncreaseCurrentReplicationIndex();

            ReplicatePendingBranches();
        }

        /// <summary>
        /// Replaces the entry at the current index and restarts the loop from that same entry.
        /// </summary>
        public void Retry(BranchReplicationData replicationData)
        {
            SetCurrentReplicationData(replicationData);

            ReplicatePendingBranches();
        }

        /// <summary>
        /// For example, with 3 entries, index 1 returns true and index 2 returns false, since only
        /// later entries can be skipped to.
        /// </summary>
        public bool IsSkipOptionAvailable()
        {
            lock (mReplicationDatas)
            {
                return mReplicationDatas.Count > 1 &&
                       mCurrentReplicationDataIndex < mReplicationDatas.Count - 1;
            }
        }

        /// <summary>
        /// The index starts at 0 from its field initializer; Replicate does not set it.
        /// </summary>
        public void Replicate(List<BranchReplicationData> replicationDatas)
        {
            mLog.Info("Starting the replica operation...");

            if (mWindow.CheckOperationInProgress())
                return;

            mWindow.ShowReplicationProgress(this);

            mReplicationDatas = replicationDatas;

            ReplicatePendingBranches();
        }

        void ReplicatePendingBranches()
        {
            // The worker sets this when any non-push entry ran, and the final delegate reads it to
            // decide whether to refresh the repository views.
            bool hasPullOperations = false;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(PLASTIC_THREAD_UPDATE_INTERVAL);
            waiter.Execute(
            /*threaded*/ delegate
            {
                // If an entry throws, the loop stops with the index still on that entry, which is
                // where Skip and Retry resume.
                while (mCurrentReplicationDataIndex < mReplicationDatas.Count)
                {
                    BranchReplicationData replicationData =
                        GetCurrentReplicationData();

                    // When branch info is missing, it is fetched from the source repository by
                    // GUID, since UpdateProgress skips entries that have no BranchInfo.
                    if (replicationData.BranchInfo == null)
                    {
                        replicationData.BranchInfo = Plastic.API.GetBranchInfo(
                            replicationData.SourceRepSpec, replicationData.GUID);
                    }

                    // The operation is kept in a field so that Cancel and the polling delegate act
                    // on the one currently running.
                    mReplicationOperation = new DirectReplicationOperation(null);

                    Plastic.API.RunReplica(
                        (DirectReplicationOperation)mReplicationOperation, replicationData);

                    if (replicationData.Type != ReplicationType.Push)
                        hasPullOperations = true;

                    // The index advances only after RunReplica returns without throwing.
                    IncreaseCurrentReplicationIndex();
                }
            },
            /*afterExecute*/ delegate
            {
                // If HandleException returns true, it has already ended the progress or restarted
                // the loop. Otherwise, a Failed status carrying the exception ends the progress
                // for the current entry.
                if (waiter.Exception != null)
                {
                    if (HandleException(waiter.Exception))
                        return;

                    ReplicationStatus replicationStatus =
                        new ReplicationStatus();

                    replicationStatus.Status =
                        Codice.CM.Common.Replication.EnumReplicationStatus.Failed;
                    replicationStatus.ErrorException = waiter.Exception;

                    EndProgress(GetCurrentReplicationData(), replicationStatus);
                    return;
                }

                // After a full pass the index equals Count, so the status reported is that of the
                // last entry's operation.
                EndProgress(GetCurrentReplicationData(), mReplicationOperation.GetStatus());

                if (mIsLaunchedFromSyncView)
                    mWindow.RefreshView(ViewType.SyncView);

                // The branch, changeset, label and branch-explorer views are refreshed only when a
                // pull-type entry ran in this pass.
                if (!hasPullOperations)
                    return;

                mWindow.RefreshView(ViewType.BranchesView);
                mWindow.RefreshView(ViewType.ChangesetsView);
                mWindow.RefreshView(ViewType.LabelsView);
                mWindow.RefreshView(ViewType.BranchExplorerView);
            },
            /*keepOnRefreshingObject*/ delegate
            {
                UpdateProgress(GetCurrentReplicationData());
            });
        }

        /// <summary>
        /// Returns true when it has dealt with the error itself. Only the exception that signals
        /// missing server encryption is handled; any other exception returns false, and the caller
        /// reports the failure.
        /// </summary>
        bool HandleException(Exception exception)
        {
            if (!MissingEncryptionConfigurationChecker.IsServerEncryptionNeededException(exception))
                return false;

            BranchReplicationData replicationData = GetCurrentReplicationData();

            // For a push, the encryption configuration is set on the source server and the
            // destination is the server to encrypt; for a pull, the roles are reversed.
            string serverTiRetrieveEncryptionConfig = replicationData.Type == ReplicationType.Push ?
                replicationData.SourceRepSpec.Server :
                replicationData.DestinationRepSpec.Server;

            string serverToEncrypt = replicationData.Type == ReplicationType.Push ?
                replicationData.DestinationRepSpec.Server :
                replicationData.SourceRepSpec.Server;

            // Encryption is set up only when the configuring server reports an admin user and the
            // password dialog is confirmed; otherwise the failure is reported normally.
            if (!MissingEncryptionConfigurationChecker.IsAdminUser(serverTiRetrieveEncryptionConfig))
                return false;

            EncryptionConfigurationDialogData result =
                mWindow.RequestEncryptionPassword(serverToEncrypt);

            if (!result.Result)
                return false;

            // If setting the encryption fails, that error ends the progress as Failed. If it
            // succeeds, the loop reruns from the same entry.
            try
            {
                Codice.Client.Common.CmConnection.Get().GetInfoHandler(
                    serverTiRetrieveEncryptionConfig).SetServerEncryption(
                        serverToEncrypt, Codice.CM.Common.EnumCompressionType.Modern, result.EncryptedPassword);
            }
            catch (Exception ex)
            {
                ReplicationStatus replicationStatus =
                   new ReplicationStatus();

                replicationStatus.Status =
                    Codice.CM.Common.Replication.EnumReplicationStatus.Failed;
                replicationStatus.ErrorException = ex;

                EndProgress(GetCurrentReplicationData(), replicationStatus);
                return true;
            }

            ReplicatePendingBranches();
            return true;
        }

        /// <summary>
        /// Nothing is reported until an operation exists and the entry has branch info. The
        /// position is 1-based: index 0 of 3 shows as 1 of 3.
        /// </summary>
        void UpdateProgress(BranchReplicationData replicationData)
        {
            if (mReplicationOperation == null)
                return;

            if (replicationData == null ||
                replicationData.BranchInfo == null)
                return;

            mWindow.RefreshReplicationProgress(
                replicationData, mReplicationOperation.GetStatus(),
                mCurrentReplicationDataIndex + 1, mReplicationDatas.Count);
        }

        /// <summary>
        /// One last progress update is sent for the entry before the progress ends with the given
        /// status, which may differ from the operation's own status.
        /// </summary>
        void EndProgress(
            BranchReplicationData replicationData, ReplicationStatus replicationStatus)
        {
            UpdateProgress(replicationData);

            mWindow.EndReplicationProgress(
                replicationStatus);
        }

        /// <summary>
        /// Once the index passes the end, after a full run or a Skip past the last entry, the last
        /// entry is returned so that the final and polling delegates still get an item. The list
        /// must be non-empty.
        /// </summary>
        BranchReplicationData GetCurrentReplicationData()
        {
            lock (mReplicationDatas)
            {
                if (mCurrentReplicationDataIndex >= mReplicationDatas.Count)
                    return mReplicationDatas[mReplicationDatas.Count - 1];

                return mReplicationDatas[mCurrentReplicationDataIndex];
            }
        }

        /// <summary>
        /// The index must be within the list, as it is when a failure stopped the loop on an entry.
        /// </summary>
        void SetCurrentReplicationData(BranchReplicationData replicationData)
        {
            lock (mReplicationDatas)
            {
                mReplicationDatas[mCurrentReplicationDataIndex] = replicationData;
            }
        }

        void IncreaseCurrentReplicationIndex()
        {
            lock (mReplicationDatas)
            {
                mCurrentReplicationDataIndex++;
            }
        }

        List<BranchReplicationData> mReplicationDatas;
        int mCurrentReplicationDataIndex = 0;

        Codice.Client.BaseCommands.Replication.ReplicationOperation mReplicationOperation;
        bool mIsLaunchedFromSyncView;

        IWorkspaceWindow mWindow;

        int PLASTIC_THREAD_UPDATE_INTERVAL = 250;

        static readonly ILog mLog = LogManager.GetLogger("ReplicaOperation");
    }
}
