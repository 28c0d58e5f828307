/*
 * Resolves in the background a text for each requested branch and caches it by branch name. In
 * TaskOnBranch mode the text is the title of the task that the request delegate maps to the branch
 * name. Otherwise, and for branches with no mapped task, it is the branch's own comment read from
 * the server. Callers queue BranchRequest values with RequestTaskInfo and later poll
 * GetTaskInfoForBranch. One worker thread drains the queue in batches and raises TasksLoaded
 * whenever a batch adds to the cache. Separate locks guard the worker fields, the queue and the
 * cache, and a volatile flag halts work after a failure until Clean.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Codice.Client.Commands;
using Codice.Client.IssueTracker;
using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    /// <summary>
    /// Pairs a branch id, used to read branch infos, with its name, used as the cache key and for
    /// task lookup. As a struct, its equality in Equals and Queue.Contains compares both fields.
    /// </summary>
    public struct BranchRequest
    {
        public readonly long BranchId;
        public readonly string BranchName;

        /// <summary>
        /// Sentinel returned by GetPendingRequest for an empty queue. A queued request with id -1
        /// and an empty name would be indistinguishable from it.
        /// </summary>
        public static readonly BranchRequest Empty = new BranchRequest(-1L, string.Empty);

        public BranchRequest(long branchId, string branchName)
        {
            BranchId = branchId;
            BranchName = branchName;
        }
    }

    public delegate void TasksLoadedDelegate();

    public class AsyncTaskLoader
    {
        /// <summary>
        /// Raised on the worker thread after a batch added at least one entry.
        /// </summary>
        public event TasksLoadedDelegate TasksLoaded;

        public AsyncTaskLoader(
            RepositorySpec repSpec,
            RequestTaskDelegate requestTasks,
            ExtensionWorkingMode workingMode)
        {
            mRepSpec = repSpec;
            mRequestTasksWorker = requestTasks;
            mWorkingMode = workingMode;
        }

        public void UpdateRepositorySpec(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        /// <summary>
        /// Every element of the list must be a BranchRequest, since PushTasksRequest casts each one
        /// to that struct.
        /// </summary>
        public void RequestTaskInfo(IList request)
        {
            if (!mbIsConnected)
                return;

            PushTasksRequest(request);
            LoadTasksRequest();
        }

        /// <summary>
        /// Returns null until the branch is resolved. A resolved value is either a task title or a
        /// branch comment.
        /// </summary>
        public string GetTaskInfoForBranch(string fullBranchName)
        {
            lock (mTaskCacheLock)
            {
                string value;
                if (mTaskCache.TryGetValue(fullBranchName, out value))
                    return value;

                return null;
            }
        }

        /// <summary>
        /// Lowers the connected flag so the worker stops at its next check, then empties the queue.
        /// It cancels and forgets the worker without joining it, clears the cache and finally
        /// re-enables requests.
        /// </summary>
        public void Clean()
        {
            mbIsConnected = false;

            lock (mPendingLock)
            {
                mPendingTasks.Clear();
            }

            lock (mWorkLock)
            {
                if (mCancelToken != null)
                    mCancelToken.Cancel();

                mCancelToken = null;
                mWorkThread = null;
            }

            lock (mTaskCacheLock)
            {
                mTaskCache.Clear();
            }

            mbIsConnected = true;
        }

        void OnTasksLoaded()
        {
            if (TasksLoaded != null)
            {
                TasksLoaded();
            }
        }

        /// <summary>
        /// Skips requests whose branch name is already cached, or which are already queued with the
        /// same id and name.
        /// </summary>
        void PushTasksRequest(IList requests)
        {
            if (requests == null)
                return;

            foreach (BranchRequest branchRequest in requests)
            {
                lock (mTaskCacheLock)
                {
                    if (mTaskCache.ContainsKey(branchRequest.BranchName))
                        continue;
                }

                lock (mPendingLock)
                {
                    if (mPendingTasks.Contains(branchRequest))
                        continue;

                    mPendingTasks.Enqueue(branchRequest);
                }
            }
        }

        /// <summary>
        /// Starts a worker only if requests are pending and none is alive. The worker lock covers
        /// creating and storing the thread, so its finally block sees the new mWorkThread.
        /// </summary>
        void LoadTasksRequest()
        {
            lock (mPendingLock)
            {
                if (mPendingTasks.Count == 0)
                    return;
            }

            lock (mWorkLock)
            {
                if (IsLoadInProgress())
                    return;

                if (!mbIsConnected)
                {
                    lock (mPendingLock)
                    {
                        mPendingTasks.Clear();
                    }

                    return;
                }

                // The worker captures this token, so a later Clean cancels exactly this worker.
                var cancelToken = new CancelToken();

                mCancelToken = cancelToken;

                mWorkThread = PlasticThreadFactory.CreateNewThread(
                    () =>
                    {
                        LoadTasks(cancelToken);
                    });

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
        /// Each round takes all pending requests and, in TaskOnBranch mode, maps their names to
        /// tasks and caches the titles. It then fetches branch infos by id for the rest and caches
        /// their comments. TasksLoaded is raised if either step added something. The flag and token
        /// are rechecked after each slow step, so results arriving after Clean are dropped.
        /// </summary>
        void LoadTasks(CancelToken cancelToken)
        {
            try
            {
                while (mbIsConnected && !cancelToken.IsCancelled())
                {
                    List<BranchRequest> unresolvedPendingBranches =
                        GetPendingUnResolvedBranches();
                    if (unresolvedPendingBranches.Count == 0)
                        return;

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    // Outside TaskOnBranch mode the delegate is not called and the map is null, so
                    // every branch goes to the branch-info lookup.
                    Dictionary<string, PlasticTask> mapBranchToTask =
                        mWorkingMode == ExtensionWorkingMode.TaskOnBranch ?
                        mRequestTasksWorker(GetUnresolvedTask(unresolvedPendingBranches)) : null;

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    bool bTaskResolved = UpdateCacheWithTasks(
                        mapBranchToTask);

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    // Example: requests (10, "main/t1") and (11, "main/x") with the delegate
                    // mapping only "main/t1". The title of that task is cached and only id 11 is
                    // sent to the server.
                    List<BranchInfo> pendingBranchInfos =
                        GetPendingBranches(mRepSpec,
                            GetUnresolvedBranchIds(
                                unresolvedPendingBranches,
                                mapBranchToTask,
                                mWorkingMode));

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    // The branch update is written first, so it runs even when the task step
                    // already returned true.
                    bTaskResolved = UpdateCacheWithBranches(pendingBranchInfos) || bTaskResolved;

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    if (bTaskResolved)
                        OnTasksLoaded();
                }
            }
            catch (System.Exception ex)
            {
                // Failures after cancellation are ignored. Others disconnect the loader and drop
                // the queue until Clean.
                if (cancelToken.IsCancelled())
                    return;

                mbIsConnected = false;

                mLog.Error(ex.Message);
                mLog.Debug(ex.StackTrace);

                lock (mPendingLock)
                {
                    mPendingTasks.Clear();
                }
            }
            finally
            {
                // Only clears the fields if they still refer to this thread, since after Clean a
                // newer worker may own them.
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
        /// Collects the names handed to the task delegate, in request order.
        /// </summary>
        static List<string> GetUnresolvedTask(List<BranchRequest> unresolvedBranches)
        {
            List<string> result = new List<string>(unresolvedBranches.Count);
            foreach (BranchRequest unresolvedBranch in unresolvedBranches)
                result.Add(unresolvedBranch.BranchName);

            return result;
        }

        /// <summary>
        /// Drains the queue, dropping requests whose branch name was cached after they were queued.
        /// </summary>
        List<BranchRequest> GetPendingUnResolvedBranches()
        {
            List<BranchRequest> result = new List<BranchRequest>();

            BranchRequest pendingRequest;

            while (!(pendingRequest = GetPendingRequest()).Equals(BranchRequest.Empty))
            {
                lock (mTaskCacheLock)
                {
                    if (mTaskCache.ContainsKey(pendingRequest.BranchName))
                        continue;
                }

                result.Add(pendingRequest);
            }

            return result;
        }

        /// <summary>
        /// Skips the server call when no branch ids are left, as when every name was found in the
        /// task map.
        /// </summary>
        static List<BranchInfo> GetPendingBranches(RepositorySpec repSpec, List<long> pendingBranchesIds)
        {
            if (pendingBranchesIds.Count == 0)
                return new List<BranchInfo>(0);

            return Plastic.API.GetBranchInfos(repSpec, pendingBranchesIds);
        }

        /// <summary>
        /// Returns the ids of requests not covered by the task map. A name counts as covered
        /// whenever it is a key of the map, whatever its task value.
        /// </summary>
        static List<long> GetUnresolvedBranchIds(
            List<BranchRequest> pendingBranches,
            Dictionary<string, PlasticTask> alreadyMapped,
            ExtensionWorkingMode workingMode)
        {
            List<long> solvedBranchIds = new List<long>();

            foreach (BranchRequest pendingBranchRequest in pendingBranches)
            {
                if (alreadyMapped != null &&
                    workingMode == ExtensionWorkingMode.TaskOnBranch &&
                    alreadyMapped.ContainsKey(pendingBranchRequest.BranchName))
                    continue;

                solvedBranchIds.Add(pendingBranchRequest.BranchId);
            }

            return solvedBranchIds;
        }

        BranchRequest GetPendingRequest()
        {
            lock (mPendingLock)
            {
                if (mPendingTasks.Count == 0)
                    return BranchRequest.Empty;

                return mPendingTasks.Dequeue();
            }
        }

        /// <summary>
        /// Caches the title of each mapped task whose name is not yet cached, skipping null tasks,
        /// and returns whether anything was added.
        /// </summary>
        bool UpdateCacheWithTasks(Dictionary<string, PlasticTask> mapping)
        {
            if (mapping == null || mapping.Count == 0)
                return false;

            bool bTaskResolved = false;

            lock (mTaskCacheLock)
            {
                foreach (KeyValuePair<string, PlasticTask> mapEntry in mapping)
                {
                    if (mTaskCache.ContainsKey(mapEntry.Key))
                        continue;

                    if (mapEntry.Value == null)
                        continue;

                    bTaskResolved = true;

                    mTaskCache[mapEntry.Key] = mapEntry.Value.Title;
                }
            }

            return bTaskResolved;
        }

        /// <summary>
        /// Caches each branch's comment under its branch name unless an entry exists, so a task
        /// title cached earlier for the same name is kept.
        /// </summary>
        bool UpdateCacheWithBranches(List<BranchInfo> solvedBranchInfos)
        {
            if (solvedBranchInfos.Count == 0)
                return false;

            bool bTaskResolved = false;

            lock (mTaskCacheLock)
            {
                foreach (BranchInfo branchInfo in solvedBranchInfos)
                {
                    if (mTaskCache.ContainsKey(branchInfo.BranchName))
                        continue;

                    bTaskResolved = true;

                    mTaskCache.Add(
                        branchInfo.BranchName,
                        branchInfo.Comment);
                }
            }

            return bTaskResolved;
        }

        object mWorkLock = new object();
        Thread mWorkThread;
        CancelToken mCancelToken = null;

        /// <summary>
        /// Volatile so the worker reads changes made by Clean and by failures without locking.
        /// </summary>
        volatile bool mbIsConnected = true;
        readonly ExtensionWorkingMode mWorkingMode;

        object mPendingLock = new object();
        Queue<BranchRequest> mPendingTasks = new Queue<BranchRequest>();

        object mTaskCacheLock = new object();
        Dictionary<string, string> mTaskCache = new Dictionary<string, string>();

        RepositorySpec mRepSpec;
        /// <summary>
        /// Maps branch names to tasks; it is only called in TaskOnBranch mode, on the worker
        /// thread.
        /// </summary>
        readonly RequestTaskDelegate mRequestTasksWorker;

        static ILog mLog = LogManager.GetLogger("AsyncTaskLoader");
    }
}
