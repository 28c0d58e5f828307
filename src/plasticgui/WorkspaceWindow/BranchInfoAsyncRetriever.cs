/*
 * Collects requests for branch details and later resolves them in batches, with one server call
 * per repository. A lock guards the queue so that queuing and retrieving can happen on different
 * threads. RetrieveRequestedBranchInfos takes the whole queue, groups and de-duplicates ids per
 * repository, skips ids BranchInfoCache already holds, and fetches the rest. The result maps
 * BranchInfoCache hash keys to BranchInfo, with null for branches that were not returned or failed
 * to load, and BranchInfoCache merges it into its shared cache.
 */
using System.Collections.Generic;

using Codice.LogWrapper;

using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow
{
    /// <summary>
    /// One queued request. Duplicates are allowed here and are removed when the batch is grouped.
    /// </summary>
    internal class AsyncBranchInfoLoadRequest
    {
        internal RepositorySpec RepSpec;
        internal long BrId;

        internal AsyncBranchInfoLoadRequest(
            RepositorySpec repSpec,
            long brId)
        {
            RepSpec = repSpec;
            BrId = brId;
        }
    }

    internal class BranchInfoAsyncRetriever
    {
        readonly List<AsyncBranchInfoLoadRequest> mPendingBranchesToLoad;
        /// <summary>
        /// This guards only the pending list, so the server fetch runs outside it.
        /// </summary>
        object mPendingBranchesLock = new object();

        internal BranchInfoAsyncRetriever()
        {
            mPendingBranchesToLoad = new List<AsyncBranchInfoLoadRequest>();
        }

        internal bool HasQueuedBranches()
        {
            lock (mPendingBranchesLock)
            {
                return mPendingBranchesToLoad.Count > 0;
            }
        }

        internal void QueueBranchToLoad(
            RepositorySpec repSpec,
            long brId)
        {
            lock(mPendingBranchesLock)
            {
                mPendingBranchesToLoad.Add(
                    new AsyncBranchInfoLoadRequest(repSpec, brId));
            }
        }

        internal Dictionary<string, BranchInfo> RetrieveRequestedBranchInfos(
            bool loadGuids)
        {
            List<AsyncBranchInfoLoadRequest> branchesToLoad = null;
            lock (mPendingBranchesLock)
            {
                if (mPendingBranchesToLoad.Count == 0)
                    return new Dictionary<string, BranchInfo>();

                // Copying and clearing inside the lock lets new requests keep queuing while this
                // batch is fetched, and those requests wait for the next call.
                branchesToLoad = new List<AsyncBranchInfoLoadRequest>(mPendingBranchesToLoad);
                mPendingBranchesToLoad.Clear();
            }

            return RetrieveBranchesBatch(
                SortBranchesBatch(branchesToLoad),
                loadGuids);
        }

        Dictionary<RepositorySpec, List<long>> SortBranchesBatch(
            List<AsyncBranchInfoLoadRequest> branchesToLoad)
        {
            // Groups ids per RepositorySpec, relying on its equality as a dictionary key, and
            // drops repeated ids. For example, (A,5), (A,5), (B,5), (A,7) becomes {A: [5, 7], B:
            // [5]}.
            Dictionary<RepositorySpec, List<long>> result =
                new Dictionary<RepositorySpec, List<long>>();

            foreach (AsyncBranchInfoLoadRequest request in branchesToLoad)
            {
                if (!result.ContainsKey(request.RepSpec))
                    result.Add(request.RepSpec, new List<long>());

                List<long> brIdsForRepo = result[request.RepSpec];

                if (brIdsForRepo.Contains(request.BrId))
                    continue;

                brIdsForRepo.Add(request.BrId);
            }

            return result;
        }

        Dictionary<string, BranchInfo> RetrieveBranchesBatch(
            Dictionary<RepositorySpec, List<long>> branchesToLoad,
            bool loadGuids)
        {
            Dictionary<string, BranchInfo> result = new Dictionary<string, BranchInfo>();

            foreach (RepositorySpec repSpec in branchesToLoad.Keys)
            {
                List<long> brIdsBatch = branchesToLoad[repSpec];

                if (brIdsBatch == null ||
                    brIdsBatch.Count == 0)
                    continue;

                LoadBranches(repSpec, brIdsBatch, result, loadGuids);
            }

            return result;
        }

        void LoadBranches(
            RepositorySpec repSpec,
            List<long> brIds,
            Dictionary<string, BranchInfo> storedBranches,
            bool loadGuids)
        {
            RepositoryInfo repInfo;
            // If the repository info cannot be obtained, or its server is marked unavailable, the
            // whole repository is skipped and adds no entries.
            if (!BranchInfoCache.TryGetRepInfo(repSpec, out repInfo))
                return;

            Dictionary<long, string> hashes = BuildHashes(
                repInfo, brIds);

            // remove branches already loaded
            List<long> brIdsPending = RemoveAlreadyLoadedBranchIds(
                hashes, loadGuids);

            try
            {
                // Only ids missing from the cache are requested. A null reply is treated as an
                // empty list, which maps every pending id to null.
                List<BranchInfo> batchLoad = Plastic.API.GetBranchInfos(
                    repInfo, brIdsPending, loadGuids) ?? new List<BranchInfo>();

                foreach (long brId in brIdsPending)
                {
                    BranchInfo brInfo = GetBranchInfoFromBatchLoad(brId, batchLoad);
                    // Ids the server did not return are stored as null, so once merged the cache
                    // remembers them as missing instead of asking again.
                    storedBranches.Add(hashes[brId], brInfo);
                }
            }
            catch (System.Exception ex)
            {
                mLog.ErrorFormat("Unable to retrieve BranchInfo batch from repository {0}: {1}",
                    repSpec, ex.Message);

                mLog.Debug(ex.StackTrace);

                // On failure, entries added before the exception stay, and only the remaining ids
                // are filled with null.
                foreach (long brId in brIdsPending)
                {
                    if (storedBranches.ContainsKey(hashes[brId]))
                        continue;

                    storedBranches.Add(hashes[brId], null);
                }
            }
        }

        Dictionary<long, string> BuildHashes(
            RepositoryInfo repInfo,
            List<long> brIds)
        {
            Dictionary<long, string> result = new Dictionary<long, string>();

            foreach (long brId in brIds)
            {
                // Keys come from the RepositoryInfo name and server, matching the format
                // BranchInfoCache uses for its own entries.
                result.Add(brId, BranchInfoCache.BuildHash(repInfo.Name, repInfo.Server, brId));
            }

            return result;
        }

        List<long> RemoveAlreadyLoadedBranchIds(
            Dictionary<long, string> hashes, bool loadGuids)
        {
            List<long> result = new List<long>();

            foreach (long brId in hashes.Keys)
            {
                if (BranchInfoCache.IsBranchInCache(hashes[brId], loadGuids))
                    continue;

                result.Add(brId);
            }

            return result;
        }

        BranchInfo GetBranchInfoFromBatchLoad(
            long brId,
            List<BranchInfo> branchInfos)
        {
            // Linear search for each id; an id with no matching BranchInfo yields null.
            foreach (BranchInfo brInfo in branchInfos)
            {
                if (brInfo.BranchId == brId)
                    return brInfo;
            }

            return null;
        }

        static readonly ILog mLog = LogManager.GetLogger("BranchInfoAsyncRetriever");
    }
}
