/*
 * Loads everything the history view needs for one item and hands it to IHistoryView.
 * RefreshForItem shows progress and then, without blocking the caller, fetches: the item's
 * revisions, the loaded revision id, the working branch, the branches those revisions touch, the
 * changesets those branches point to, the current user, and the resolved revision owners. It loads
 * the workspace UI configuration only the first time. The fetch stops early whenever the cancel
 * token is set. The completion delegate discards the data if cancelled, handles errors, or else
 * calls UpdateData. mRefreshingCount tracks overlapping refreshes, so progress is hidden only when
 * the last one ends.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.Utils;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.WorkspaceWindow.History
{
    public class HistoryViewLogic
    {
        public HistoryViewLogic(
            WorkspaceInfo wkInfo,
            IHistoryView historyView,
            IProgressControls progressControls)
        {
            mWkInfo = wkInfo;
            mHistoryView = historyView;
            mProgressControls = progressControls;
        }

        public void RefreshForItem(
            RepositorySpec repSpec,
            long itemId,
            CancelToken cancelToken)
        {
            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.LoadingHistory));

            // Counts refreshes in flight. For example, if two start, the count reaches 2. The
            // first to finish lowers it to 1 and progress stays visible; the second lowers it to 0
            // and hides progress.
            Interlocked.Increment(ref mRefreshingCount);

            List<RepObjectInfo> revisions = null;
            long loadedRevisionId = -1;
            BranchInfo workingBranch = null;
            Dictionary<BranchInfo, ChangesetInfo> branchesAndChangesets = null;
            List<ResolvedUser> availableUsers = new List<ResolvedUser>();
            ResolvedUser currentUser = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(100);
            waiter.Execute(
                delegate
                {
                    revisions = PlasticGui.Plastic.API.GetHistory(repSpec, itemId);

                    // Each stage checks the token so a cancelled refresh skips the remaining
                    // server calls. The completion delegate checks it again, so partial data never
                    // reaches the view.
                    if (cancelToken.IsCancelled())
                        return;

                    loadedRevisionId = PlasticGui.Plastic.API.GetLoadedRevisionId(
                        mWkInfo, repSpec, itemId);

                    if (cancelToken.IsCancelled())
                        return;

                    workingBranch = PlasticGui.Plastic.API.GetWorkingBranch(mWkInfo);

                    if (cancelToken.IsCancelled())
                        return;

                    List<BranchInfo> branches = LoadBranchesCache(repSpec, revisions);

                    if (cancelToken.IsCancelled())
                        return;

                    List<ChangesetInfo> changesets = GetLastChangesetsFromBranches(
                        repSpec, branches);

                    if (cancelToken.IsCancelled())
                        return;

                    branchesAndChangesets = BuildBranchesAndChangesetsDictionary(
                        branches, changesets);

                    if (cancelToken.IsCancelled())
                        return;

                    currentUser = PlasticGui.Plastic.API.GetCurrentUser(repSpec.Server);
                    availableUsers.AddRange(GetAvailableUsers(repSpec, revisions));

                    if (cancelToken.IsCancelled())
                        return;

                    // The configuration is loaded once per instance and then reused for every
                    // later refresh.
                    if (mConfig != null)
                        return;

                    mConfig = WorkspaceUIConfiguration.Get(mWkInfo);
                },
                delegate
                {
                    try
                    {
                        if (cancelToken.IsCancelled())
                            return;

                        if (waiter.Exception != null)
                        {
                            HandleException(waiter.Exception);
                            return;
                        }

                        mHistoryView.UpdateData(
                            availableUsers, currentUser,
                            branchesAndChangesets, workingBranch,
                            new HistoryRevisionList(
                                mWkInfo.ClientPath, repSpec, revisions),
                            loadedRevisionId, mConfig);
                    }
                    finally
                    {
                        // This is in finally, so the count also drops on cancel and on error, and
                        // the progress bar cannot get stuck visible.
                        Interlocked.Decrement(ref mRefreshingCount);

                        if (mRefreshingCount == 0)
                            mProgressControls.HideProgress();
                    }
                });
        }

        /// <summary>
        /// Pairs each branch with the changeset whose id equals the branch's Changeset value.
        /// List.Find gives null when no changeset matches, so a value in the result can be null.
        /// </summary>
        Dictionary<BranchInfo, ChangesetInfo> BuildBranchesAndChangesetsDictionary(
            List<BranchInfo> branches, List<ChangesetInfo> changesets)
        {
            Dictionary<BranchInfo, ChangesetInfo> result =
                new Dictionary<BranchInfo, ChangesetInfo>();

            foreach (BranchInfo branchInfo in branches)
            {
                result[branchInfo] = changesets.Find(
                    (changeset) => changeset.ChangesetId == branchInfo.Changeset);
            }

            return result;
        }

        List<ChangesetInfo> GetLastChangesetsFromBranches(
            RepositorySpec repSpec,
            List<BranchInfo> branches)
        {
            return PlasticGui.Plastic.API.GetChangesetInfos(
                repSpec,
                branches.Select((branch) => branch.Changeset).ToList());
        }

        /// <summary>
        /// Queues a branch id for each HistoryRevision, for each removed item's directory revision,
        /// and for both the source and destination directory revisions of a move. It then loads the
        /// queue and reads the cached branches. Ids are made unique first, so revisions on branches
        /// 5, 5 and 7 ask for [5, 7].
        /// </summary>
        List<BranchInfo> LoadBranchesCache(
            RepositorySpec repSpec,
            List<RepObjectInfo> revisions)
        {
            List<long> branchIds = new List<long>();
            foreach (RepObjectInfo revision in revisions)
            {
                if (revision is HistoryRevision)
                {
                    HistoryRevision historyRevision = (HistoryRevision)revision;
                    BranchInfoCache.QueueBranchToLoad(
                        repSpec, historyRevision.BranchId, true);
                    branchIds.Add(historyRevision.BranchId);
                }

                if (revision is RemovedRealizationInfo)
                {
                    RemovedRealizationInfo removedInfo = (RemovedRealizationInfo)revision;
                    branchIds.Add(removedInfo.DirRev.BranchId);
                    BranchInfoCache.QueueBranchToLoad(
                        repSpec, removedInfo.DirRev.BranchId, true);
                }

                if (revision is MoveRealizationInfo)
                {
                    MoveRealizationInfo moveInfo = (MoveRealizationInfo)revision;
                    branchIds.Add(moveInfo.SrcDirRev.BranchId);
                    branchIds.Add(moveInfo.DstDirRev.BranchId);
                    BranchInfoCache.QueueBranchToLoad(
                        repSpec, moveInfo.SrcDirRev.BranchId, true);
                    BranchInfoCache.QueueBranchToLoad(
                        repSpec, moveInfo.DstDirRev.BranchId, true);
                }
            }

            BranchInfoCache.LoadQueuedBranches(true);

            return BranchInfoCache.GetCachedBranches(repSpec, branchIds.Distinct().ToList());
        }

        /// <summary>
        /// Owners that are null or have empty Data are skipped. The HashSet drops repeated owners
        /// according to SEID equality, so each owner is sent to the server for resolving once.
        /// </summary>
        static IEnumerable<ResolvedUser> GetAvailableUsers(
            RepositorySpec repSpec,
            List<RepObjectInfo> revisions)
        {
            HashSet<SEID> ownersHash = new HashSet<SEID>();
            foreach (RepObjectInfo repObject in revisions)
            {
                if (repObject.Owner == null || string.IsNullOrEmpty(repObject.Owner.Data))
                    continue;

                ownersHash.Add(repObject.Owner);
            }

            return PlasticGui.Plastic.API.ResolveUserNamesOnServer(
                repSpec.Server, ownersHash.ToList());
        }

        /// <summary>
        /// An ITEM_NOT_FOUND error is only logged; any other error is shown to the user.
        /// </summary>
        static void HandleException(System.Exception e)
        {
            if (e is CmException
                && ((CmException)e).KeyMessage == "ITEM_NOT_FOUND")
            {
                ExceptionsHandler.LogException("HistoryViewLogic", e);
                return;
            }

            ExceptionsHandler.DisplayException(e);
        }

        WorkspaceUIConfiguration mConfig;
        volatile int mRefreshingCount;

        readonly IProgressControls mProgressControls;
        readonly IHistoryView mHistoryView;
        readonly WorkspaceInfo mWkInfo;

        public interface IHistoryView
        {
            void UpdateData(
                List<ResolvedUser> resolvedUsers,
                ResolvedUser currentUser,
                Dictionary<BranchInfo, ChangesetInfo> branchesAndChangesets,
                BranchInfo workingBranch,
                HistoryRevisionList list,
                long loadedRevisionId,
                WorkspaceUIConfiguration config);
        }
    }
}
