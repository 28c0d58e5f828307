/*
 * Process-wide cache of BranchInfo keyed by "branchId@repoName@server", shared by synchronous
 * lookups and a batched loader. On a miss, GetBranch fetches one branch from the server while
 * holding the cache lock. Queue calls record misses in BranchInfoAsyncRetriever, and
 * LoadQueuedBranches later fetches them in batches and merges the results. A null value marks a
 * branch known to be unavailable, so it is not requested again until ClearCache. Repository-info
 * failures are recorded in an UnavailableServerCache, which TryGetRepInfo consults before calling
 * the server.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Utils;

using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.WorkspaceWindow
{
    public static class BranchInfoCache
    {
        public static void ClearCache()
        {
            // This also resets the unavailable-server list, so later lookups retry those servers.
            mUnavailableServerCache.ClearCache();

            lock (mBranchInfoCacheLock)
            {
                mBranchInfoCache.Clear();
            }
        }

        public static BranchInfo GetBranch(
            RepositorySpec repSpec,
            long brId)
        {
            // Unlike TryGetBranch, this does not consult the unavailable-server list, and errors
            // from GetRepositoryInfo propagate to the caller.
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);
            return GetBranch(repInfo, brId);
        }

        public static string GetProtectedBranchName(
            RepositorySpec repSpec,
            long brId)
        {
            // Any failure is logged as a warning and turned into an empty name, as is a branch
            // cached as null.
            try
            {
                BranchInfo branchInfo = GetBranch(repSpec, brId);
                if (branchInfo == null)
                    return string.Empty;

                return branchInfo.BranchName;
            }
            catch (System.Exception ex)
            {
                mLog.WarnFormat("Error resolving the branch name for br:{0}@{1}. Error: {2}",
                    brId, repSpec, ex.Message);

                mLog.DebugFormat("StackTrace: {0}",
                    ex.StackTrace);

                return string.Empty;
            }
        }

        public static bool TryGetCachedBranchName(
            RepositorySpec repSpec,
            long brId,
            out string branchName)
        {
            branchName = null;
            // The key is built from the RepositorySpec name and server, while fetched entries are
            // keyed from RepositoryInfo, so both must agree for an entry to be found.
            string branchHash = BuildHash(repSpec.Name, repSpec.Server, brId);

            BranchInfo branchInfo;
            // This only reads the cache and never contacts the server. A cached null counts as not
            // found.
            if (!TryGetCachedBranch(branchHash, out branchInfo))
                return false;

            if (branchInfo == null)
                return false;

            branchName = branchInfo.BranchName;
            return true;
        }

        public static bool TryGetBranchName(
            RepositorySpec repSpec, long brId, out string branchName)
        {
            BranchInfo branchInfo;
            // Unlike TryGetCachedBranchName, this may fetch from the server on a miss, unless the
            // server is marked unavailable.
            if (!TryGetBranch(repSpec, brId, out branchInfo))
            {
                branchName = null;
                return false;
            }

            if (branchInfo == null)
            {
                branchName = null;
                return false;
            }

            branchName = branchInfo.BranchName;
            return true;
        }

        public static void QueueBranchToLoad(RepositorySpec repSpec, long brId)
        {
            QueueBranchToLoad(repSpec, brId, false);
        }

        public static void QueueBranchesToLoad(
            RepositorySpec repSpec,
            IEnumerable<long> brIds,
            bool loadGuids)
        {
            foreach (var brId in brIds)
                QueueBranchToLoad(repSpec, brId, loadGuids);
        }

        public static void QueueBranchToLoad(
            RepositorySpec repSpec,
            long brId,
            bool loadGuids)
        {
            string branchHash = BuildHash(repSpec.Name, repSpec.Server, brId);

            // Already cached branches are skipped. With loadGuids, a cached entry that lacks a
            // GUID is still queued so it can be reloaded with one. The check and the enqueue are
            // separate steps, so a branch can be queued twice, and grouping later removes the
            // repeat.
            lock (mBranchInfoCacheLock)
            {
                if (IsBranchInCache(branchHash, loadGuids))
                    return;
            }

            GetAsyncRetriever().QueueBranchToLoad(
                repSpec, brId);
        }

        public static void LoadQueuedBranches()
        {
            LoadQueuedBranches(false);
        }

        public static void LoadQueuedBranches(bool loadGuids)
        {
            // The server fetch runs without the cache lock; only the merge in AddBranchesToCache
            // takes it.
            AddBranchesToCache(
                GetAsyncRetriever().RetrieveRequestedBranchInfos(loadGuids),
                loadGuids);
        }

        public static bool HasQueuedBranches()
        {
            return GetAsyncRetriever().HasQueuedBranches();
        }

        internal static bool TryGetRepInfo(RepositorySpec repSpec, out RepositoryInfo repInfo)
        {
            // While UnavailableServerCache reports the server as unavailable, the lookup fails at
            // once without a server call.
            if (mUnavailableServerCache.IsUnavailable(repSpec))
            {
                repInfo = null;
                return false;
            }

            try
            {
                repInfo = Plastic.API.GetRepositoryInfo(repSpec);
                return true;
            }
            catch (System.Exception ex)
            {
                // Recording the failure makes later batch loads for this repository skip the
                // server call.
                mUnavailableServerCache.Add(repSpec);
                mLog.ErrorFormat("Error getting the branch name to {0}. Error: {1}",
                    repSpec, ex.Message);

                mLog.DebugFormat("StackTrace: {0}",
                    ex.StackTrace);
            }

            repInfo = null;
            return false;
        }

        internal static string BuildHash(string name, string server, long brId)
        {
            // For example, branch 42 in repository "repo" on server "srv:8087" gives
            // "42@repo@srv:8087".
            return string.Format("{0}@{1}@{2}", brId, name, server);
        }

        internal static bool TryGetCachedBranch(string hash, out BranchInfo branchInfo)
        {
            branchInfo = null;

            lock (mBranchInfoCacheLock)
            {
                return mBranchInfoCache.TryGetValue(hash, out branchInfo);
            }
        }

        internal static bool IsBranchInCache(string branchHash)
        {
            return IsBranchInCache(branchHash, false);
        }

        /// <summary>
        /// With loadGuids true, an entry counts as cached only if it is null or its GUID differs
        /// from Guid.Empty, so entries loaded without GUIDs are fetched again when GUIDs are
        /// wanted. C# locks are reentrant, so AddBranchesToCache can call this while already
        /// holding the lock.
        /// </summary>
        internal static bool IsBranchInCache(string branchHash, bool loadGuids)
        {
            lock (mBranchInfoCacheLock)
            {
                if (!mBranchInfoCache.ContainsKey(branchHash))
                    return false;

                if (!loadGuids)
                    return true;

                BranchInfo cachedBranch = mBranchInfoCache[branchHash];
                return cachedBranch == null ||
                    !(cachedBranch.GUID.Equals(System.Guid.Empty));
            }
        }

        public static List<BranchInfo> GetCachedBranches(
            RepositorySpec repSpec, List<long> brIds)
        {
            // Returns only the cached entries, in brIds order, and skips misses. A branch cached
            // as null appears as a null element.
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

            List<BranchInfo> result = new List<BranchInfo>();

            foreach (long brId in brIds)
            {
                string branchHash = BuildHash(repInfo.Name, repInfo.Server, brId);

                BranchInfo branchInStore;
                if (!TryGetCachedBranch(branchHash, out branchInStore))
                    continue;

                result.Add(branchInStore);
            }

            return result;
        }

        static void AddBranchesToCache(
            Dictionary<string, BranchInfo> branches,
            bool loadGuids)
        {
            if (branches.Count == 0)
                return;

            lock (mBranchInfoCacheLock)
            {
                foreach (string key in branches.Keys)
                {
                    // Existing entries are kept. With loadGuids, an entry without a GUID fails the
                    // check and is overwritten by the newly loaded one.
                    if (IsBranchInCache(key, loadGuids))
                        continue;

                    mBranchInfoCache[key] = branches[key];
                }
            }
        }

        static bool TryGetBranch(RepositorySpec repSpec, long brId, out BranchInfo branchInfo)
        {
            RepositoryInfo repInfo;
            if (!TryGetRepInfo(repSpec, out repInfo))
            {
                branchInfo = null;
                return false;
            }

            branchInfo = GetBranch(repInfo, brId);
            return branchInfo != null;
        }

        static BranchInfo GetBranch(RepositoryInfo repInfo, long brId)
        {
            string hash = BuildHash(repInfo.Name, repInfo.Server, brId);

            // The fetch runs inside the lock, so two concurrent lookups of the same branch do not
            // both call the server, and other cache users wait meanwhile.
            lock (mBranchInfoCacheLock)
            {
                BranchInfo branchInfo = null;
                if (mBranchInfoCache.TryGetValue(hash, out branchInfo))
                    return branchInfo;

                try
                {
                    branchInfo = Plastic.API.GetBranchInfo(repInfo, brId);
                    // A null reply is not cached, so a later lookup asks the server again.
                    if (branchInfo != null)
                        mBranchInfoCache.Add(hash, branchInfo);

                    return branchInfo;
                }
                catch (System.Exception ex)
                {
                    // Only socket errors cache a null, which marks the branch unavailable. Any
                    // other error propagates and leaves the cache unchanged.
                    if (CmSocketError.IsSocketException(ex))
                    {
                        mBranchInfoCache.Add(hash, null);
                        return null;
                    }

                    throw;
                }
            }
        }

        static BranchInfoAsyncRetriever GetAsyncRetriever()
        {
            if (mBranchInfoAsyncRetriever == null)
                mBranchInfoAsyncRetriever = new BranchInfoAsyncRetriever();

            return mBranchInfoAsyncRetriever;
        }

        static Dictionary<string, BranchInfo> mBranchInfoCache =
            new Dictionary<string, BranchInfo>();
        static object mBranchInfoCacheLock = new object();

        static UnavailableServerCache mUnavailableServerCache =
            new UnavailableServerCache();

        static BranchInfoAsyncRetriever mBranchInfoAsyncRetriever;

        static readonly Codice.LogWrapper.ILog mLog =
            Codice.LogWrapper.LogManager.GetLogger("Plastic");
    }
}
