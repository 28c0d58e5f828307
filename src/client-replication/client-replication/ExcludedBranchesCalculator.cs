/*
 * Resolves the GUIDs a sync target excludes into branch details on pool threads, and edits a
 * target's exclusion list. Launch raises a running counter and queues the work. The worker copies
 * the target's GUIDs and looks each one up first in a per-repository cache, then on the source
 * repository, then on the destination. It then appends its result object to a shared list and
 * lowers the counter. GetRunningCalculateOperations and GetCalculatedExcludedBranches let another
 * thread watch the counter and drain finished results. The list mCalculatedExcludedBranches also
 * serves as the lock for targets' exclusion lists and for the cache dictionary.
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
    public class ExcludedBranchesCalculator
    {
        public void Launch(SyncReplicationTarget destination)
        {
            mLog.DebugFormat("Launch - Destination:{0}", destination.Name);

            ExcludedBranchesToCalculate data = new ExcludedBranchesToCalculate(destination);

            // The counter goes up before the work is queued, so a poller never sees zero while a
            // calculation is pending but not yet started.
            IncrementRunningCalculateOperations();
            PlasticThreadPool.Run(CalculateExcludedBranches, data);
        }

        /// <summary>
        /// Copies and empties the shared list in one locked step, so each finished result is handed
        /// out once.
        /// </summary>
        public List<ExcludedBranchesToCalculate> GetCalculatedExcludedBranches()
        {
            lock (mCalculatedExcludedBranches)
            {
                List<ExcludedBranchesToCalculate> result =
                    new List<ExcludedBranchesToCalculate>(
                        mCalculatedExcludedBranches);

                mCalculatedExcludedBranches.Clear();

                return result;
            }
        }

        public bool HasCalculatedExcludedBranches()
        {
            lock (mCalculatedExcludedBranches)
            {
                return mCalculatedExcludedBranches.Count > 0;
            }
        }

        public long GetRunningCalculateOperations()
        {
            return Interlocked.Read(ref mRunningThreads);
        }

        public int GetNumExcludedBranches(SyncReplicationTarget target)
        {
            // Reads under the same lock that guards edits to the target's exclusion list.
            lock (mCalculatedExcludedBranches)
            {
                return target.ExcludedBranches.Count;
            }
        }

        /// <summary>
        /// Adds each pending branch whose GUID the target does not exclude yet, caches its details
        /// under the target's repository, and returns only the newly added entries. Example: the
        /// target excludes A and the input is A, B, B; only B is added and returned, once.
        /// </summary>
        public List<ExcludedBranch> AddExcludeBranches(
            SyncReplicationTarget target,
            List<PendingBranch> branches)
        {
            List<ExcludedBranch> result = new List<ExcludedBranch>();

            if (branches == null || branches.Count == 0)
                return result;

            Dictionary<Guid, object> alreadyExcluded =
                new Dictionary<Guid, object>(); 

            lock (mCalculatedExcludedBranches)
            {
                // Seeding with the existing exclusions, then recording each added GUID, filters
                // out both old entries and duplicates within the input.
                foreach(Guid guid in target.ExcludedBranches)
                    alreadyExcluded[guid] = null;

                ExcludedBranchesCache cache = GetExcludedBranchesCache(target);

                foreach (PendingBranch pendingBranch in branches)
                {
                    if (alreadyExcluded.ContainsKey(pendingBranch.Branch.GUID))
                        continue;

                    alreadyExcluded[pendingBranch.Branch.GUID] = null;

                    target.ExcludedBranches.Add(pendingBranch.Branch.GUID);

                    ExcludedBranch excludedBranch =
                        new ExcludedBranch(target.Server, pendingBranch.Branch);

                    cache.AddExcludedBranch(excludedBranch);
                    result.Add(excludedBranch);
                }
            }

            return result;
        }

        /// <summary>
        /// Removes from the target every excluded GUID that matches one of the given branches.
        /// GUIDs not present are ignored, and cache entries are kept.
        /// </summary>
        public void IncludeBranches(
            SyncReplicationTarget target,
            List<ExcludedBranch> branches)
        {
            if (branches == null || branches.Count == 0)
                return;

            if (GetNumExcludedBranches(target) == 0)
                return;

            Dictionary<Guid, object> wasExcluded =
                new Dictionary<Guid, object>();

            lock (mCalculatedExcludedBranches)
            {
                foreach (ExcludedBranch branch in branches)
                    wasExcluded[branch.GUID] = null;

                // Walking backwards means RemoveAt only shifts elements already visited, so no
                // index is skipped.
                for (int i = target.ExcludedBranches.Count - 1; i >= 0; i--)
                {
                    if (!wasExcluded.ContainsKey(target.ExcludedBranches[i]))
                        continue;

                    target.ExcludedBranches.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Runs on a pool thread. Any exception is kept in data.Error instead of escaping. The
        /// finally block always publishes data and lowers the counter, so a failed calculation
        /// still shows up in the results with ExcludedBranches left null.
        /// </summary>
        void CalculateExcludedBranches(object state)
        {
            ExcludedBranchesToCalculate data =
                (ExcludedBranchesToCalculate)state;

            try
            {
                RepositoryInfo srcRepInfo =
                    SyncLoaderOperations.GetRepositoryInfoFromPeer(
                        data.Destination.SyncReplicationSource);

                RepositoryInfo dstRepInfo =
                    SyncLoaderOperations.GetRepositoryInfoFromPeer(
                        data.Destination);

                // The destination has localhost swapped for the machine name before its server is
                // used for lookups.
                dstRepInfo = SyncLoaderOperations.AdjustRepository(dstRepInfo);

                List<Guid> excludedBranches;
                ExcludedBranchesCache cache;

                // Only the GUID copy and the cache lookup happen under the lock. The remote
                // queries below work on the copy, so the target list can change meanwhile without
                // affecting this pass.
                lock (mCalculatedExcludedBranches)
                {
                    excludedBranches = new List<Guid>(
                        data.Destination.ExcludedBranches);

                    cache = GetExcludedBranchesCache(data.Destination);
                }

                data.ExcludedBranches = GetBranches(
                    srcRepInfo, dstRepInfo, excludedBranches, cache);
            }
            catch (Exception ex)
            {
                data.Error = ex;
            }
            finally
            {
                // Results are published before the counter drops, so once a poller reads zero,
                // every finished result is already in the list.
                lock(mCalculatedExcludedBranches)
                {
                    mCalculatedExcludedBranches.Add(data);
                }

                DecrementRunningCalculateOperations();

                mLog.DebugFormat("Calculated - Destination:{0}", data.Destination.Name);
            }
        }

        /// <summary>
        /// Resolves GUIDs in three passes, each handling what the previous one missed, so results
        /// are grouped by pass rather than kept in input order. Example: A is cached, B exists only
        /// on the source, and C is found nowhere; the result is A, B, C, and only B is newly
        /// cached.
        /// </summary>
        List<ExcludedBranch> GetBranches(
            RepositoryInfo srcRepInfo,
            RepositoryInfo dstRepInfo,
            List<Guid> branches,
            ExcludedBranchesCache cache)
        {
            List<ExcludedBranch> result = new List<ExcludedBranch>();

            if (branches == null || branches.Count == 0)
                return result;

            List<Guid> missingOnCache = FillExcludedBranchesOnCache(
                cache, branches, result);

            List<Guid> missingOnSource = FillExcludedBranchesOnSource(
                srcRepInfo, missingOnCache, result, cache);

            FillExcludedBranchesOnDestination(
                dstRepInfo, missingOnSource, result, cache);

            return result;
        }

        /// <summary>
        /// Hits go straight into result; misses are returned for the source pass.
        /// </summary>
        List<Guid> FillExcludedBranchesOnCache(
            ExcludedBranchesCache cache,
            List<Guid> branches,
            IList<ExcludedBranch> result)
        {
            List<Guid> missingOnCache = new List<Guid>();

            if (branches.Count == 0)
                return missingOnCache;

            foreach (Guid brGuid in branches)
            {
                ExcludedBranch excludedBranch;

                if (cache.TryGetExcludedBranch(brGuid, out excludedBranch))
                {
                    result.Add(excludedBranch);
                    continue;
                }

                missingOnCache.Add(brGuid);
            }

            return missingOnCache;
        }

        /// <summary>
        /// Asks the source repository for all cache misses in one call; found branches are tagged
        /// with the source server and cached.
        /// </summary>
        List<Guid> FillExcludedBranchesOnSource(
            RepositoryInfo srcRepInfo,
            List<Guid> missingOnCache,
            List<ExcludedBranch> result,
            ExcludedBranchesCache cache)
        {
            List<Guid> missingOnSource = new List<Guid>();

            if (missingOnCache.Count == 0)
                return missingOnSource;

            var brInfoPerGuid =
                SyncLoaderOperations.GetBranches(srcRepInfo, missingOnCache);

            foreach (Guid brGuid in missingOnCache)
            {
                BranchInfo brInfo;
                if (!brInfoPerGuid.TryGetValue(brGuid, out brInfo))
                {
                    missingOnSource.Add(brGuid);
                    continue;
                }

                ExcludedBranch excludedBranch =
                    new ExcludedBranch(srcRepInfo.Server, brInfo);

                // The cache locks internally, so these writes need no calculator lock.
                cache.AddExcludedBranch(excludedBranch);
                result.Add(excludedBranch);
            }

            return missingOnSource;
        }

        /// <summary>
        /// Last pass: branches found on the destination are cached with the destination server. Any
        /// GUID still unknown becomes an uncached entry built from just the GUID and the
        /// destination server, so it is looked up again next time.
        /// </summary>
        void FillExcludedBranchesOnDestination(
            RepositoryInfo dstRepInfo,
            List<Guid> missingOnSource,
            List<ExcludedBranch> result,
            ExcludedBranchesCache cache)
        {
            if (missingOnSource.Count == 0)
                return;

            var brInfoPerGuid =
                SyncLoaderOperations.GetBranches(dstRepInfo, missingOnSource);

            foreach (Guid brGuid in missingOnSource)
            {
                BranchInfo brInfo;
                if (!brInfoPerGuid.TryGetValue(brGuid, out brInfo))
                {
                    result.Add(new ExcludedBranch(brGuid, dstRepInfo.Server));
                    continue;
                }

                ExcludedBranch excludedBranch =
                    new ExcludedBranch(dstRepInfo.Server, brInfo);

                cache.AddExcludedBranch(excludedBranch);
                result.Add(excludedBranch);
            }
        }

        /// <summary>
        /// Keeps one cache per repository spec, created on first use, so targets with equal
        /// repository specs share it. Both callers hold the mCalculatedExcludedBranches lock, which
        /// guards this plain dictionary.
        /// </summary>
        ExcludedBranchesCache GetExcludedBranchesCache(
            SyncReplicationTarget target)
        {
            ExcludedBranchesCache result;

            if (!mExcludedBranchesCache.TryGetValue(target.Repository, out result))
            {
                result = new ExcludedBranchesCache();
                mExcludedBranchesCache[target.Repository] = result;
            }

            return result;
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
        /// Counts queued or running calculations; it is changed only through Interlocked.
        /// </summary>
        long mRunningThreads = 0;

        List<ExcludedBranchesToCalculate> mCalculatedExcludedBranches =
            new List<ExcludedBranchesToCalculate>();

        Dictionary<RepositorySpec, ExcludedBranchesCache> mExcludedBranchesCache =
            new Dictionary<RepositorySpec, ExcludedBranchesCache>();

        static ILog mLog = LogManager.GetLogger("ExcludedBranchesCalculator");
    }
}
