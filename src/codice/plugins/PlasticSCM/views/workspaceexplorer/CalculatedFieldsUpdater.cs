/*
 * Computes workspace tree status and sizes on a background thread and hands them to a tree-update
 * callback, with each new run cancelling the one before it. One lock guards both the current
 * cancel token and the sizes value. The status loader is a single instance updated in place by
 * every run. Only the most recent run that was not cancelled reaches the callback, and only after
 * both status and sizes have been stored.
 */
using System;

using PlasticGui.WorkspaceWindow.Items;

using Codice.CM.Common;
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI.Trees;
using Codice.LogWrapper;
using Codice.Utils;
using PlasticGui.Help;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class CalculatedFieldsUpdater
    {
        public StatusLoader StatusLoader { get { return mStatusLoader; } }
        /// <summary>
        /// Locked because the worker thread writes this value while other threads may read it.
        /// </summary>
        public CalculatedSizes CalculatedSizes
        {
            get
            {
                lock (mSyncLock)
                {
                    return mCalculatedSizes;
                }
            }
            private set
            {
                lock (mSyncLock)
                {
                    mCalculatedSizes = value;
                }
            }
        }

        public CalculatedFieldsUpdater(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
            mStatusLoader = new StatusLoader();
        }

        public void UpdateStatusAndSize(
            bool bExcludePrivateSizes, bool bExcludePrivate, FsReader fsReader,
            Action<StatusLoader, CalculatedSizes> updateTree)
        {
            // The new token replaces the old one under the lock, and the old token is cancelled so
            // that its run stops at its next check.
            CancelToken cancelToken = new CancelToken();
            lock (mSyncLock)
            {
                if (mCurrentRefreshCancelToken != null)
                    mCurrentRefreshCancelToken.Cancel();
                mCurrentRefreshCancelToken = cancelToken;
            }
            IThreadWaiter waiter = Codice.Client.Common.Threading.ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    StatusLoader.ICalculatedStatus status = PlasticGui.Plastic.API
                        .CalculateConfigurationTreeStatus(mWkInfo, bExcludePrivate, fsReader, cancelToken);
                    // Cancellation is checked after each long step, so a superseded run stores
                    // neither status nor sizes from that point on.
                    if (cancelToken.IsCancelled())
                        return;
                    mStatusLoader.SetCalculatedStatus(status);
                    CalculatedSizes sizes = WorkspaceTreeSizeCalculator
                        .CalculateSizeCacheForWorkspaceTree(
                            mWkInfo, mStatusLoader, bExcludePrivateSizes, fsReader);
                    if (cancelToken.IsCancelled())
                        return;
                    CalculatedSizes = sizes;
                },
                /*afterOperationDelegate*/ delegate
                {
                    // Skips the callback when this run was cancelled, or when a newer run has
                    // already registered its token. Clearing the token marks that no run is
                    // pending.
                    if (cancelToken.IsCancelled())
                        return;
                    lock (mSyncLock)
                    {
                        if (mCurrentRefreshCancelToken != cancelToken)
                            return;
                        mCurrentRefreshCancelToken = null;
                    }
                    // The callback receives the shared status loader and the sizes read through
                    // the locked property.
                    updateTree(mStatusLoader, CalculatedSizes);
                }
            );
        }

        /// <summary>
        /// Guards mCalculatedSizes and mCurrentRefreshCancelToken across the worker and callback
        /// threads.
        /// </summary>
        object mSyncLock = new object();
        CalculatedSizes mCalculatedSizes;

        CancelToken mCurrentRefreshCancelToken;

        readonly WorkspaceInfo mWkInfo;
        readonly StatusLoader mStatusLoader;
    }
}
