/*
 * Fetches changeset comments in the background and caches them by changeset id, for callers that
 * poll GetResolvedComment. Requests are filtered against the cache and the pending queue. A single
 * worker thread then drains the queue in batches, asks the server for the changeset infos of each
 * batch, stores the comments and raises ChangesetCommentsResolved when a batch added anything.
 * Separate locks guard the worker fields, the queue and the cache. A volatile connected flag stops
 * all work after a server failure until Clean resets the state.
 */
using System.Collections.Generic;
using System.Threading;

using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public delegate void ChangesetCommentsResolvedDelegate();

    public class AsyncChangesetCommentResolver
    {
        /// <summary>
        /// Raised on the background worker thread, not the caller's thread, after a batch added at
        /// least one comment to the cache.
        /// </summary>
        public event ChangesetCommentsResolvedDelegate ChangesetCommentsResolved;

        public AsyncChangesetCommentResolver(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        /// <summary>
        /// The spec is read each time a batch is sent, so a change only affects batches sent
        /// afterwards.
        /// </summary>
        public void UpdateRepositorySpec(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        public void RequestComment(long changesetId)
        {
            RequestComments(new List<long>() { changesetId });
        }

        /// <summary>
        /// Does nothing while disconnected, that is, after a worker failure and before Clean.
        /// Otherwise it queues the ids that are neither cached nor pending and starts a worker if
        /// none is alive.
        /// </summary>
        public void RequestComments(List<long> changesetIds)
        {
            if (!mbIsConnected)
                return;

            QueueChangesetsToResolve(changesetIds);
            StartResolveIfNeeded();
        }

        /// <summary>
        /// Returns null while the comment is unknown and an empty string for a changeset resolved
        /// with no comment, so callers can tell the two cases apart.
        /// </summary>
        public string GetResolvedComment(long changesetId)
        {
            lock (mCommentCacheLock)
            {
                string cachedComment;
                if (mCommentCache.TryGetValue(changesetId, out cachedComment))
                    return cachedComment;
            }

            return null;
        }

        /// <summary>
        /// The flag is lowered first, so a running worker stops at its next check and no new worker
        /// starts. Then the queue is emptied, the worker's token cancelled and the cache cleared.
        /// The thread is not joined; its finally block sees it is no longer mWorkThread and leaves
        /// the fields alone.
        /// </summary>
        public void Clean()
        {
            mbIsConnected = false;

            lock (mPendingLock)
            {
                mPendingChangesets.Clear();
            }

            lock (mWorkLock)
            {
                if (mCancelToken != null)
                    mCancelToken.Cancel();

                mCancelToken = null;
                mWorkThread = null;
            }

            lock (mCommentCacheLock)
            {
                mCommentCache.Clear();
            }

            // Raising the flag again re-enables requests, including after a worker failure had
            // disconnected the resolver.
            mbIsConnected = true;
        }

        void OnChangesetCommentsResolved()
        {
            if (ChangesetCommentsResolved != null)
            {
                ChangesetCommentsResolved();
            }
        }

        /// <summary>
        /// Skips ids already cached or already queued. For example, asking for 5, 5 and 7 while 7
        /// is cached queues only 5. Queue.Contains scans the pending ids one by one.
        /// </summary>
        void QueueChangesetsToResolve(List<long> changesetIds)
        {
            if (changesetIds == null)
                return;

            foreach (long changesetId in changesetIds)
            {
                lock (mCommentCacheLock)
                {
                    if (mCommentCache.ContainsKey(changesetId))
                        continue;
                }

                lock (mPendingLock)
                {
                    if (mPendingChangesets.Contains(changesetId))
                        continue;

                    mPendingChangesets.Enqueue(changesetId);
                }
            }
        }

        /// <summary>
        /// Starts at most one worker; an alive worker picks up newly queued ids on its next round.
        /// The thread is created and stored under the worker lock, so its finally block cannot run
        /// its check before mWorkThread is set.
        /// </summary>
        void StartResolveIfNeeded()
        {
            lock (mPendingLock)
            {
                if (mPendingChangesets.Count == 0)
                    return;
            }

            lock (mWorkLock)
            {
                if (IsResolveInProgress())
                    return;

                // Requests arriving while disconnected are dropped rather than left queued.
                if (!mbIsConnected)
                {
                    lock (mPendingLock)
                    {
                        mPendingChangesets.Clear();
                    }

                    return;
                }

                // Each worker captures its own token, so cancelling it in Clean still stops that
                // worker after mCancelToken has been replaced.
                var cancelToken = new CancelToken();

                mCancelToken = cancelToken;

                mWorkThread = PlasticThreadFactory.CreateNewThread(
                    () =>
                {
                    ResolveComments(cancelToken);
                });

                mWorkThread.Start();
            }
        }

        bool IsResolveInProgress()
        {
            lock (mWorkLock)
            {
                return mWorkThread != null && mWorkThread.IsAlive;
            }
        }

        /// <summary>
        /// Each round draws every pending id into one batch; ids queued during a server call form
        /// the next batch. The flag and token are rechecked after each slow step, so a Clean in the
        /// middle discards the result instead of writing it into the fresh cache.
        /// </summary>
        void ResolveComments(CancelToken cancelToken)
        {
            try
            {
                while (mbIsConnected && !cancelToken.IsCancelled())
                {
                    List<long> pendingChangesets = GetPendingUnresolvedChangesets();

                    if (pendingChangesets.Count == 0)
                        return;

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    // Ids the server does not return stay out of the cache. Having already been
                    // dequeued, they are fetched again only when requested again.
                    var changesetInfos = Plastic.API.GetChangesetInfos(
                        mRepSpec, pendingChangesets);

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    bool bCommentResolved = UpdateCacheWithResolvedComments(
                        changesetInfos);

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    if (bCommentResolved)
                        OnChangesetCommentsResolved();
                }
            }
            catch (System.Exception ex)
            {
                // A failure after cancellation comes from a Clean and is ignored. Any other
                // failure disconnects the resolver and drops the queue, so nothing more is fetched
                // until Clean.
                if (cancelToken.IsCancelled())
                    return;

                mbIsConnected = false;

                mLog.Error(ex.Message);
                mLog.Debug(ex.StackTrace);

                lock (mPendingLock)
                {
                    mPendingChangesets.Clear();
                }
            }
            finally
            {
                // Clears the worker fields only if they still describe this thread, because after
                // Clean a newer worker may already own them.
                lock (mWorkLock)
                {
                    if (mWorkThread == Thread.CurrentThread)
                    {
                        mWorkThread = null;
                        mCancelToken = null;
                    }
                }
            }
        }

        /// <summary>
        /// Drains the whole queue; an id cached since it was queued is dropped rather than fetched
        /// again.
        /// </summary>
        List<long> GetPendingUnresolvedChangesets()
        {
            List<long> result = new List<long>();

            long pendingChangeset;

            while ((pendingChangeset = GetPendingChangeset()) != -1)
            {
                lock (mCommentCacheLock)
                {
                    if (mCommentCache.ContainsKey(pendingChangeset))
                        continue;
                }

                result.Add(pendingChangeset);
            }

            return result;
        }

        /// <summary>
        /// Returns -1 to mark an empty queue.
        /// </summary>
        long GetPendingChangeset()
        {
            lock (mPendingLock)
            {
                if (mPendingChangesets.Count == 0)
                    return -1;

                return mPendingChangesets.Dequeue();
            }
        }

        /// <summary>
        /// Adds each non-null info not already cached, storing a null comment as an empty string.
        /// Returns true if at least one entry was added, which decides whether the event is raised.
        /// </summary>
        bool UpdateCacheWithResolvedComments(
            List<ChangesetInfo> changesetInfos)
        {
            if ((changesetInfos == null) || (changesetInfos.Count == 0))
                return false;

            bool bCommentResolved = false;

            lock (mCommentCacheLock)
            {
                foreach (ChangesetInfo changesetInfo in changesetInfos)
                {
                    if (changesetInfo == null)
                        continue;

                    if (mCommentCache.ContainsKey(
                        changesetInfo.ChangesetId))
                        continue;

                    bCommentResolved = true;

                    mCommentCache.Add(
                        changesetInfo.ChangesetId,
                        changesetInfo.Comment ?? string.Empty);
                }
            }

            return bCommentResolved;
        }

        object mWorkLock = new object();
        Thread mWorkThread;
        CancelToken mCancelToken = null;

        /// <summary>
        /// Volatile so the worker sees changes made by Clean and by failures without taking a lock.
        /// </summary>
        volatile bool mbIsConnected = true;

        object mPendingLock = new object();
        Queue<long> mPendingChangesets = new Queue<long>();

        object mCommentCacheLock = new object();
        Dictionary<long, string> mCommentCache = new Dictionary<long, string>();

        RepositorySpec mRepSpec;

        static ILog mLog = LogManager.GetLogger("AsyncChangesetCommentResolver");
    }
}
