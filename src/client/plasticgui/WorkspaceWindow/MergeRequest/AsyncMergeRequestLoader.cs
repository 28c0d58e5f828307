/*
 * Loads merge requests for branches on a background thread and caches them per branch id. Callers
 * queue a branch with RequestMergeRequestsForBranch. If no worker is alive, one is started; it
 * drains the queue, runs a reviews query for each uncached branch, builds newest-first
 * MergeRequestData lists, stores them and raises MergeRequestsLoaded. Separate locks guard the
 * worker reference, the pending queue and the cache, while the volatile connected flag lets the
 * worker stop between steps. On a failure the flag stays false and the queue is cleared, so
 * further requests are ignored until Clean resets everything.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Codice.Client.BranchExplorer;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.Client.Common.Threading;
using Codice.LogWrapper;
using Codice.Utils;
using PlasticGui.WorkspaceWindow.QueryViews.Branches;
using PlasticGui.WorkspaceWindow.QueryViews;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public class AsyncMergeRequestLoader
    {
        /// <summary>
        /// Raised on the worker thread, not on the thread that made the request.
        /// </summary>
        public event MergeRequestsLoadedDelegate MergeRequestsLoaded;
        public event MergeRequestsLoadFailedDelegate MergeRequestsLoadFailed;

        public RepositorySpec RepSpec { get { return mRepSpec; } }
        public string LoadErrorMessage { get { return mLoadErrorMessage; } }

        public AsyncMergeRequestLoader(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        /// <summary>
        /// A running worker reads mRepSpec for each query, so it uses the new spec for its
        /// remaining branches; cached entries from the previous spec are kept.
        /// </summary>
        public void UpdateRepositorySpec(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        /// <summary>
        /// Ignored while disconnected, that is after a failure or during Clean. The result is not
        /// returned here: it arrives later through MergeRequestsLoaded.
        /// </summary>
        public void RequestMergeRequestsForBranch(long branchId)
        {
            if (!mbIsConnected)
                return;

            PushBranchRequest(branchId);

            LoadBranchRequest();
        }

        /// <summary>
        /// True once a load has finished for the branch, even when it found no merge requests,
        /// because an empty list is cached.
        /// </summary>
        public bool IsLoaded(long branchId)
        {
            lock (mMergeRequestsCacheLock)
            {
                return mMergeRequestsCache.ContainsKey(branchId);
            }
        }

        /// <summary>
        /// Cached lists are sorted by most recent modification, so index 0 is the latest merge
        /// request; None covers both unloaded branches and branches with none.
        /// </summary>
        public MergeRequestStatus GetMergeRequestStatusForBranch(long branchId)
        {
            lock (mMergeRequestsCacheLock)
            {
                List<MergeRequestData> requests;
                if (mMergeRequestsCache.TryGetValue(branchId, out requests))
                {
                    if (requests.Count > 0)
                        return requests[0].Info.MergeRequestStatus;
                }
            }

            return MergeRequestStatus.None;
        }

        /// <summary>
        /// Counts the merge requests beyond the latest one; for example, 3 cached gives 2, and an
        /// empty or unloaded branch gives 0.
        /// </summary>
        public int GetAdditionalMergeRequestsCount(long branchId)
        {
            lock (mMergeRequestsCacheLock)
            {
                List<MergeRequestData> requests;
                if (mMergeRequestsCache.TryGetValue(branchId, out requests))
                {
                    if (requests.Count > 0)
                        return requests.Count - 1;
                }
            }

            return 0;
        }

        /// <summary>
        /// Returns the cached list itself, outside the lock; an unloaded branch gets a fresh empty
        /// list that is not stored.
        /// </summary>
        public List<MergeRequestData> GetMergeRequests(long branchId)
        {
            lock (mMergeRequestsCacheLock)
            {
                List<MergeRequestData> requests;
                if (mMergeRequestsCache.TryGetValue(branchId, out requests))
                    return requests;
            }

            return new List<MergeRequestData>();
        }

        /// <summary>
        /// Clearing the flag first makes a running worker stop at its next check and keeps
        /// LoadBranchRequest from starting another worker while the state is being reset.
        /// </summary>
        public void Clean()
        {
            mbIsConnected = false;

            lock (mPendingLock)
            {
                mPendingMergeRequests.Clear();
            }

            Thread workThread;

            lock (mWorkLock)
            {
                // Detaching the thread under the lock means its finally block leaves mWorkThread
                // alone, and IsLoadInProgress reports false, so a new worker can start after
                // reconnecting.
                workThread = mWorkThread;
                mWorkThread = null;
            }

            // Called outside mWorkLock because the worker's finally block needs that lock; holding
            // it here would make the Join always wait the full timeout.
            AbortCurrentLoad(workThread);

            lock (mMergeRequestsCacheLock)
            {
                mMergeRequestsCache.Clear();
            }

            mLoadErrorMessage = null;
            mbIsConnected = true;
        }

        void OnMergeRequestsLoaded()
        {
            if (MergeRequestsLoaded != null)
                MergeRequestsLoaded();
        }

        void OnMergeRequestsLoadFailed()
        {
            if (MergeRequestsLoadFailed != null)
                MergeRequestsLoadFailed();
        }

        /// <summary>
        /// The two checks use separate locks, so between them another thread may finish caching the
        /// id; the worker filters such ids again when draining.
        /// </summary>
        void PushBranchRequest(long branchId)
        {
            lock (mMergeRequestsCacheLock)
            {
                if (mMergeRequestsCache.ContainsKey(branchId))
                    return;
            }

            lock (mPendingLock)
            {
                if (mPendingMergeRequests.Contains(branchId))
                    return;

                mPendingMergeRequests.Enqueue(branchId);
            }
        }

        void LoadBranchRequest()
        {
            lock (mPendingLock)
            {
                if (mPendingMergeRequests.Count == 0)
                    return;
            }

            // Holding mWorkLock across the check and the start ensures that at most one worker
            // runs at a time.
            lock (mWorkLock)
            {
                if (IsLoadInProgress())
                    return;

                // Pending ids are dropped rather than kept for a later load.
                if (!mbIsConnected)
                {
                    lock (mPendingLock)
                    {
                        mPendingMergeRequests.Clear();
                    }

                    return; // Do not even try to start a new load
                }

                mWorkThread = PlasticThreadFactory.CreateNewThread(LoadMergeRequests);
                mWorkThread.Start();
            }
        }

        bool IsLoadInProgress()
        {
            lock (mWorkLock)
            {
                return mWorkThread != null && mWorkThread.IsAlive;
            }
        }

        /// <summary>
        /// Gives the worker STOP_TIMEOUT_MS to finish. Otherwise it is interrupted, which throws
        /// ThreadInterruptedException at its next blocking wait. Exceptions from these thread calls
        /// are swallowed.
        /// </summary>
        static void AbortCurrentLoad(Thread workThread)
        {
            try
            {
                if (workThread == null || !workThread.IsAlive)
                    return;

                if (workThread.Join(STOP_TIMEOUT_MS))
                    return;

                workThread.Interrupt();
            }
            catch { }
        }

        /// <summary>
        /// Loops until the queue is empty, so ids queued while a batch was being queried are
        /// handled by the same thread without starting another.
        /// </summary>
        void LoadMergeRequests()
        {
            try
            {
                while (mbIsConnected)
                {
                    List<long> pendingUnresolvedBranches = GetPendingUnresolvedBranches();

                    if (pendingUnresolvedBranches.Count == 0)
                        return;

                    // The connected flag is checked again after each slow step so that Clean or a
                    // failure prevents writing the cache or raising events.
                    if (!mbIsConnected)
                        return;

                    Dictionary<long, List<MergeRequestData>> branchMergeRequestMapping =
                        new Dictionary<long, List<MergeRequestData>>();

                    foreach (long branchSnapshot in pendingUnresolvedBranches)
                    {
                        // Runs one server query per branch, selecting the reviews whose target is
                        // that branch id.
                        List<object> reviews = ViewQueryResult.BuildRepObjectInfos(
                            Plastic.API.FindQuery(mRepSpec, string.Format(
                                "find reviews where targetid='{0}'", branchSnapshot)));

                        branchMergeRequestMapping[branchSnapshot] = BuildMergeRequestsData(
                            mRepSpec, reviews);
                    }

                    if (!mbIsConnected)
                        return;

                    bool bUpdated = UpdateCacheWithMergeRequests(branchMergeRequestMapping);

                    if (!mbIsConnected)
                        return;

                    // The event fires only when at least one branch was newly added to the cache.
                    if (bUpdated)
                        OnMergeRequestsLoaded();
                }
            }
            catch (ThreadInterruptedException)
            {
                // Silently exit and don't reset the thread pointer as
                // another thread abort must have been triggered.
            }
            catch (Exception ex)
            {
                // The flag stays false, so later requests are ignored until Clean sets it back.
                mbIsConnected = false;
                mLoadErrorMessage = ex.Message;

                mLog.Error(ex.Message);
                mLog.Debug(ex.StackTrace);

                lock (mPendingLock)
                {
                    mPendingMergeRequests.Clear();
                }

                OnMergeRequestsLoadFailed();
            }
            finally
            {
                lock (mWorkLock)
                {
                    // Clears the reference only if it still points to this thread; Clean may have
                    // detached it, and a newer worker may already be registered.
                    if (mWorkThread == Thread.CurrentThread)
                        mWorkThread = null;
                }
            }
        }

        /// <summary>
        /// Drains the whole queue and skips ids cached in the meantime; for example, a queue of 5
        /// and 7, with 5 already cached, yields a list holding only 7.
        /// </summary>
        List<long> GetPendingUnresolvedBranches()
        {
            List<long> result = new List<long>();

            long branchId;
            while ((branchId = GetPendingRequest()) != -1)
            {
                lock (mMergeRequestsCacheLock)
                {
                    if (mMergeRequestsCache.ContainsKey(branchId))
                    {
                        continue;
                    }

                    result.Add(branchId);
                }
            }

            return result;
        }

        /// <summary>
        /// -1 signals that the queue is empty and ends the drain loop in
        /// GetPendingUnresolvedBranches.
        /// </summary>
        long GetPendingRequest()
        {
            lock (mPendingLock)
            {
                if (mPendingMergeRequests.Count == 0)
                    return -1;

                return mPendingMergeRequests.Dequeue();
            }
        }

        /// <summary>
        /// The first result stored wins: branches already in the cache keep their existing list.
        /// Returns true only if at least one entry was added.
        /// </summary>
        bool UpdateCacheWithMergeRequests(Dictionary<long, List<MergeRequestData>> mapping)
        {
            if (mapping == null || mapping.Count == 0)
                return false;

            bool bUpdated = false;

            lock (mMergeRequestsCacheLock)
            {
                foreach (KeyValuePair<long, List<MergeRequestData>> kv in mapping)
                {
                    if (mMergeRequestsCache.ContainsKey(kv.Key))
                    {
                        //already loaded in another branch loading thread
                        continue;
                    }

                    bUpdated = true;
                    mMergeRequestsCache.Add(kv.Key, kv.Value);
                }
            }

            return bUpdated;
        }

        /// <summary>
        /// Each merge request costs a user-name lookup and a branch lookup in addition to the
        /// reviews query.
        /// </summary>
        static List<MergeRequestData> BuildMergeRequestsData(
            RepositorySpec repSpec, List<object> reviews)
        {
            var result = new List<MergeRequestData>();

            if (reviews == null)
                return result;

            List<ReviewInfo> sortedMergeRequests = SortMergeRequestsByMostRecent(reviews);

            foreach (ReviewInfo reviewInfo in sortedMergeRequests)
            {
                string ownerName = Plastic.API.GetUserName(
                    repSpec.Server, reviewInfo.Owner);

                string destinationBranchName = LoadDestinationBranchName(
                    repSpec, reviewInfo.MergeDestinationBranchId);

                result.Add(new MergeRequestData(reviewInfo, ownerName, destinationBranchName));
            }

            return result;
        }

        /// <summary>
        /// Drops items that are not ReviewInfo and plain code reviews that are not merge requests.
        /// </summary>
        static List<ReviewInfo> SortMergeRequestsByMostRecent(
            List<object> reviews)
        {
            List<ReviewInfo> sortedReviews = new List<ReviewInfo>();

            foreach (object review in reviews)
            {
                ReviewInfo reviewInfo = review as ReviewInfo;

                if (reviewInfo == null)
                    continue;

                if (!reviewInfo.IsMergeRequest)
                    continue;

                sortedReviews.Add(reviewInfo);
            }

            sortedReviews.Sort(delegate(ReviewInfo left, ReviewInfo right) 
                {
                    // Comparing right to left sorts in descending order, so the latest
                    // UtcModifiedTimeStamp comes first.
                    return right.UtcModifiedTimeStamp.CompareTo(left.UtcModifiedTimeStamp);
                });

            return sortedReviews;
        }

        static string LoadDestinationBranchName(
            RepositorySpec repSpec, long destinationBranchId)
        {
            // A negative id means there is no destination branch; an empty name is also returned
            // when the branch is not found.
            if (destinationBranchId < 0)
                return string.Empty;

            BranchInfo destinationBranchInfo = BranchInfoCache.GetBranch(
                repSpec, destinationBranchId);

            if (destinationBranchInfo == null)
                return string.Empty;

            return destinationBranchInfo.Name;
        }

        RepositorySpec mRepSpec;

        /// <summary>
        /// Starts out true so that the first request begins loading without a call to Clean.
        /// </summary>
        volatile bool mbIsConnected = true; // set to true to start loading automatically
        volatile string mLoadErrorMessage;

        object mWorkLock = new object();
        Thread mWorkThread;

        object mPendingLock = new object();
        Queue<long> mPendingMergeRequests = new Queue<long>();

        object mMergeRequestsCacheLock = new object();
        Dictionary<long, List<MergeRequestData>> mMergeRequestsCache =
            new Dictionary<long, List<MergeRequestData>>();

        const int STOP_TIMEOUT_MS = 100;

        static ILog mLog = LogManager.GetLogger("AsyncMergeRequestLoader");
    }
}
