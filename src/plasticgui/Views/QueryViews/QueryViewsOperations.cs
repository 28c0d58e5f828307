/*
 * Shared helpers for query views. They decide whether saved display filters conflict with the
 * typed query, load the branches and user names a query result refers to, and filter result
 * objects by branch and owner. Result[i] and RepInfos[i] are paired by index, so the work is done
 * per repository. Branches are queued in BranchInfoCache, loaded, and then read back from the
 * cache. A changeset without a branch id gets one from its parent changeset before its branch is
 * queued.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands.BranchExplorer;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.Configuration;

namespace PlasticGui.WorkspaceWindow.QueryViews
{
    public static class QueryViewsOperations
    {
        /// <summary>
        /// Returns false when no filter is set, or when the query equals the one the date filter
        /// would build. With only a branch filter and the query "find label", the built query is
        /// also "find label", because the empty where clause is trimmed, so no reset is needed.
        /// "find label where name like 'x'" would return true.
        /// </summary>
        public static bool ShouldResetDisplayFilters(
            string currentQuery,
            string defaultQuery,
            DisplayFilters currentFilters)
        {
            if (currentFilters.DateFilter == null &&
                currentFilters.BranchFilter == null &&
                currentFilters.UserFilter == null)
            {
                return false;
            }

            if (currentQuery == QueryConstants.BuildQueryFromDateFilter(
                    defaultQuery, currentFilters.DateFilter))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// A working-branch filter is recognised only by its localized display name. A filter built
        /// under another UI language will not match.
        /// </summary>
        public static bool IsWorkingBranchFilter(BranchFilter filter)
        {
            return filter != null &&
                filter.FilterName == PlasticLocalization.GetString(
                    PlasticLocalization.Name.FilterWorkingBranchButton);
        }

        /// <summary>
        /// Null or temporary workspaces have no working object, so callers get null.
        /// </summary>
        public static WorkingObjectInfo CalculateWorkingObject(WorkspaceInfo wkInfo)
        {
            if (wkInfo == null)
                return null;

            if (wkInfo.IsTemporary)
                return null;

            return WorkingObjectInfo.Calculate(wkInfo);
        }

        public static List<BranchInfo> LoadBranchesFromQueryResult(QueryResult queryResult)
        {
            List<BranchInfo> result = new List<BranchInfo>();

            for (int i = 0; i < queryResult.Result.Length; ++i)
            {
                RepositorySpec repositorySpec = queryResult.RepInfos[i].GetRepSpec();

                List<long> idsToLoad = new List<long>();
                List<ChangesetInfo> changesetsWithoutBranch = new List<ChangesetInfo>();
                foreach (RepObjectInfo repObj in queryResult.Result[i])
                {
                    long branchId = GetBranchId(repObj);
                    // An id of -1 means the object has no known branch. A changeset in that state
                    // whose parent is known is set aside so its branch can be looked up through
                    // the parent.
                    if (branchId == -1)
                    {
                        if (repObj is ChangesetInfo && ((ChangesetInfo)repObj).ParentId != -1)
                            changesetsWithoutBranch.Add((ChangesetInfo)repObj);
                        continue;
                    }

                    BranchInfoCache.QueueBranchToLoad(repositorySpec, branchId, true);
                    idsToLoad.Add(branchId);
                }

                List<long> branchIdsFromCsets = GetBranchIdsFromCsetIds(
                    repositorySpec, changesetsWithoutBranch);

                BranchInfoCache.QueueBranchesToLoad(
                    repositorySpec, branchIdsFromCsets, true);

                idsToLoad.AddRange(branchIdsFromCsets);

                // Called once per repository, after its branches are queued and before they are
                // read from the cache.
                BranchInfoCache.LoadQueuedBranches(true);

                result.AddRange(
                    BranchInfoCache.GetCachedBranches(
                        repositorySpec, idsToLoad.Distinct().ToList()));
            }

            return result;
        }

        /// <summary>
        /// With null displayFilters the same list instance is returned unfiltered. A null branch or
        /// user filter skips that test. When a branch filter is set, an object whose branch id is
        /// -1 is kept only if -1 is among the filter's ids.
        /// </summary>
        public static List<object> FilterObjects(
            List<object> objects,
            List<BranchInfo> branches,
            DisplayFilters displayFilters)
        {
            if (displayFilters == null)
                return objects;

            List<object> result = new List<object>();

            List<long> branchIds = displayFilters.BranchFilter == null ?
                null :
                displayFilters.BranchFilter.GetBranchIds(branches);

            List<SEID> userSeids = displayFilters.UserFilter == null ?
                null :
                displayFilters.UserFilter.Seids;

            foreach (object obj in objects)
            {
                RepObjectInfo info;

                if (obj is ViewQueryResult.ExtendedRepObjectInfo)
                    info = ((ViewQueryResult.ExtendedRepObjectInfo)obj).RepObjectInfo;
                else
                    info = (RepObjectInfo)obj;

                if (branchIds != null &&
                    !branchIds.Contains(GetBranchId(info)))
                {
                    continue;
                }

                if (userSeids != null &&
                    !userSeids.Contains(info.Owner))
                {
                    continue;
                }

                result.Add(obj);
            }

            return result;
        }

        /// <summary>
        /// Expects config to be non-null, because its saved user filters are iterated. The current
        /// filter is refreshed only when it exists.
        /// </summary>
        public static void UpdateFilterUserNames(
            WorkspaceUIConfiguration config,
            Codice.Client.BaseCommands.LayoutFilters.UserFilter currentFilter,
            List<ResolvedUser> users)
        {
            if (currentFilter != null)
                currentFilter.UpdateUserNames(users);

            foreach (Codice.Client.BaseCommands.LayoutFilters.UserFilter userFilter
                     in config.UserFilters)
            {
                userFilter.UpdateUserNames(users);
            }
        }

        /// <summary>
        /// Owners are de-duplicated per repository and resolved on that repository's server.
        /// Objects with a null or empty owner are skipped.
        /// </summary>
        public static IEnumerable<ResolvedUser> ResolveUsers(QueryResult queryResult)
        {
            List<ResolvedUser> result = new List<ResolvedUser>();

            for (int i = 0; i < queryResult.Result.Length; ++i)
            {
                HashSet<SEID> seidsToProcess = new HashSet<SEID>();

                foreach (RepObjectInfo repObj in queryResult.Result[i])
                {
                    if (repObj.Owner == null || string.IsNullOrEmpty(repObj.Owner.Data))
                        continue;

                    seidsToProcess.Add(repObj.Owner);
                }

                result.AddRange(
                    Plastic.API.GetUserNames(
                        queryResult.RepInfos[i].Server, seidsToProcess.ToList()));
            }

            return result;
        }

        /// <summary>
        /// Returns an empty list without a server call when there is nothing to look up. Otherwise
        /// it fetches each distinct parent changeset once and returns one branch id per parent
        /// returned. As a side effect, it writes those branch ids into the changesets passed in.
        /// </summary>
        internal static List<long> GetBranchIdsFromCsetIds(
            RepositorySpec repSpec,
            List<ChangesetInfo> changesetsWithoutBranch)
        {
            if (changesetsWithoutBranch.Count == 0)
                return new List<long>();

            List<ChangesetInfo> parentChangesetInfos = Plastic.API.GetChangesetInfos(
                repSpec,
                changesetsWithoutBranch.Select(cset => cset.ParentId).Distinct().ToList());

            FillBranchIdFromParentCset(changesetsWithoutBranch, parentChangesetInfos);

            return parentChangesetInfos.Select(cset => cset.BranchId).ToList();
        }

        /// <summary>
        /// A changeset whose parent was not returned keeps its BranchId. If two parents share a
        /// changeset id, the later one wins.
        /// </summary>
        static void FillBranchIdFromParentCset(
            List<ChangesetInfo> changesetsWithoutBranch,
            List<ChangesetInfo> parentChangesetInfos)
        {
            Dictionary<long, long> parentId2BranchId = new Dictionary<long, long>();
            foreach (ChangesetInfo parentCset in parentChangesetInfos)
            {
                parentId2BranchId[parentCset.ChangesetId] = parentCset.BranchId;
            }

            foreach (ChangesetInfo cset in changesetsWithoutBranch)
            {
                long branchId;
                if (!parentId2BranchId.TryGetValue(cset.ParentId, out branchId))
                    continue;

                cset.BranchId = branchId;
            }
        }

        /// <summary>
        /// Only changesets and MarkerExtendedInfo carry a branch id here. Every other object yields
        /// -1.
        /// </summary>
        static long GetBranchId(RepObjectInfo repObjectInfo)
        {
            if (repObjectInfo is ChangesetInfo)
                return ((ChangesetInfo)repObjectInfo).BranchId;

            if (repObjectInfo is MarkerExtendedInfo)
                return ((MarkerExtendedInfo)repObjectInfo).BranchId;

            return -1;
        }
    }
}
