/*
 * Resolves user identifiers to display names in the background against the repository's server and
 * caches them, for callers that poll GetResolvedUserName. Requested users are filtered against the
 * cache and the pending queue. One worker thread then repeatedly drains the queue, sends each
 * batch to the server, caches the returned names and raises UserNamesResolved when a batch added
 * any. Separate locks guard the worker fields, the queue and the cache. A volatile flag stops
 * further work after a server failure until Clean resets everything.
 */
using System.Collections.Generic;
using System.Threading;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.LogWrapper;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.BranchExplorer
{
    public delegate void UserNamesResolvedDelegate();

    public class AsyncUserNameResolver
    {
        /// <summary>
        /// Raised on the worker thread after a batch added at least one name.
        /// </summary>
        public event UserNamesResolvedDelegate UserNamesResolved;

        public AsyncUserNameResolver(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        /// <summary>
        /// Only the spec's server is used, and it is read when each batch is sent.
        /// </summary>
        public void UpdateRepositorySpec(RepositorySpec repSpec)
        {
            mRepSpec = repSpec;
        }

        public void RequestUserName(SEID userToResolve)
        {
            RequestUserNames(new List<SEID>() { userToResolve });
        }

        /// <summary>
        /// Ignored while disconnected. Otherwise it queues users not yet cached or pending and
        /// starts a worker if none is alive.
        /// </summary>
        public void RequestUserNames(List<SEID> usersToResolve)
        {
            if (!mbIsConnected)
                return;

            QueueUsersToResolve(usersToResolve);
            StartResolveIfNeeded();
        }

        /// <summary>
        /// Null means not resolved yet; otherwise the value is the name the server returned.
        /// </summary>
        public string GetResolvedUserName(SEID user)
        {
            lock (mUserNameCacheLock)
            {
                string cachedUserName;
                if (mUserNameCache.TryGetValue(user, out cachedUserName))
                    return cachedUserName;
            }

            return null;
        }

        /// <summary>
        /// Lowers the flag so the worker stops at its next check, then empties the queue. It
        /// cancels the worker's token without waiting for the thread, clears the cache and
        /// re-enables requests.
        /// </summary>
        public void Clean()
        {
            mbIsConnected = false;

            lock (mPendingLock)
            {
                mPendingUsers.Clear();
            }

            lock (mWorkLock)
            {
                if (mCancelToken != null)
                    mCancelToken.Cancel();

                mCancelToken = null;
                mWorkThread = null;
            }

            lock (mUserNameCacheLock)
            {
                mUserNameCache.Clear();
            }

            mbIsConnected = true;
        }

        void OnUserNamesResolved()
        {
            if (UserNamesResolved != null)
            {
                UserNamesResolved();
            }
        }

        void QueueUsersToResolve(List<SEID> usersToResolve)
        {
            if (usersToResolve == null)
                return;

            foreach (SEID userToResolve in usersToResolve)
            {
                // Null users are skipped because GetPendingUser uses null to signal an empty
                // queue, and a null dictionary key would throw.
                if (userToResolve == null)
                    continue;

                lock (mUserNameCacheLock)
                {
                    if (mUserNameCache.ContainsKey(userToResolve))
                        continue;
                }

                lock (mPendingLock)
                {
                    if (mPendingUsers.Contains(userToResolve))
                        continue;

                    mPendingUsers.Enqueue(userToResolve);
                }
            }
        }

        /// <summary>
        /// Starts at most one worker; an alive one picks up new users in its next round. The thread
        /// is created and stored under the worker lock, so its finally block sees the stored
        /// reference.
        /// </summary>
        void StartResolveIfNeeded()
        {
            lock (mPendingLock)
            {
                if (mPendingUsers.Count == 0)
                    return;
            }

            lock (mWorkLock)
            {
                if (IsResolveInProgress())
                    return;

                // Requests arriving while disconnected are discarded.
                if (!mbIsConnected)
                {
                    lock (mPendingLock)
                    {
                        mPendingUsers.Clear();
                    }

                    return;
                }

                var cancelToken = new CancelToken();

                mCancelToken = cancelToken;

                mWorkThread = PlasticThreadFactory.CreateNewThread(
                    () =>
                {
                    ResolveUserNames(cancelToken);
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
        /// Each round drains all pending users into one batch; users queued during the server call
        /// form the next batch. The flag and token are checked after every slow step, so a Clean in
        /// the meantime discards the result.
        /// </summary>
        void ResolveUserNames(CancelToken cancelToken)
        {
            try
            {
                while (mbIsConnected && !cancelToken.IsCancelled())
                {
                    List<SEID> pendingUsers = GetPendingUnresolvedUsers();

                    if (pendingUsers.Count == 0)
                        return;

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    // Users the server does not return are not cached. Having been dequeued, they
                    // are fetched again only when requested again.
                    List<ResolvedUser> resolvedUsers =
                        Plastic.API.ResolveUserNamesOnServer(
                            mRepSpec.Server, pendingUsers);

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    bool bNameResolved = UpdateCacheWithResolvedUsers(resolvedUsers);

                    if (!mbIsConnected || cancelToken.IsCancelled())
                        return;

                    if (bNameResolved)
                        OnUserNamesResolved();
                }
            }
            catch (System.Exception ex)
            {
                // A failure after cancellation is ignored. Any other failure disconnects the
                // resolver and empties the queue until Clean.
                if (cancelToken.IsCancelled())
                    return;

                mbIsConnected = false;

                mLog.Error(ex.Message);
                mLog.Debug(ex.StackTrace);

                lock (mPendingLock)
                {
                    mPendingUsers.Clear();
                }
            }
            finally
            {
                // Clears the fields only while they still refer to this thread, since Clean may
                // have let a newer worker start.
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
        /// Drains the queue, dropping users cached since they were queued.
        /// </summary>
        List<SEID> GetPendingUnresolvedUsers()
        {
            List<SEID> result = new List<SEID>();

            SEID pendingUser;

            while ((pendingUser = GetPendingUser()) != null)
            {
                lock (mUserNameCacheLock)
                {
                    if (mUserNameCache.ContainsKey(pendingUser))
                        continue;
                }

                result.Add(pendingUser);
            }

            return result;
        }

        SEID GetPendingUser()
        {
            lock (mPendingLock)
            {
                if (mPendingUsers.Count == 0)
                    return null;

                return mPendingUsers.Dequeue();
            }
        }

        /// <summary>
        /// Adds each non-null result not already cached and returns whether anything was added,
        /// which decides whether the event fires.
        /// </summary>
        bool UpdateCacheWithResolvedUsers(List<ResolvedUser> resolvedUsers)
        {
            if ((resolvedUsers == null) || (resolvedUsers.Count == 0))
                return false;

            bool bNameResolved = false;

            lock (mUserNameCacheLock)
            {
                foreach (ResolvedUser resolvedUser in resolvedUsers)
                {
                    if (resolvedUser == null)
                        continue;

                    if (mUserNameCache.ContainsKey(resolvedUser.User))
                        continue;

                    bNameResolved = true;

                    mUserNameCache.Add(
                        resolvedUser.User,
                        resolvedUser.Name);
                }
            }

            return bNameResolved;
        }

        object mWorkLock = new object();
        Thread mWorkThread;
        CancelToken mCancelToken = null;

        /// <summary>
        /// Volatile so the worker sees updates from Clean and from failures without locking.
        /// </summary>
        volatile bool mbIsConnected = true;

        object mPendingLock = new object();
        Queue<SEID> mPendingUsers = new Queue<SEID>();

        object mUserNameCacheLock = new object();
        Dictionary<SEID, string> mUserNameCache = new Dictionary<SEID, string>();

        RepositorySpec mRepSpec;

        static ILog mLog = LogManager.GetLogger("AsyncUserNameResolver");
    }
}
