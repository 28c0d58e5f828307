/*
 * Loads a repository's locks in the background, pushes them into a locks list view, then shows the
 * content, an empty-state message or an error. FillTable sets mIsUpdating so a call made while a
 * load is running is ignored, and a finally block resets it once the results are handled. The
 * background step queues the holder and destination branches of every lock into the branch cache
 * and loads them as one batch. ShowContentOrEmptyStatePanel picks the empty-state text depending
 * on whether the current filter is empty.
 */
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.QueryViews;
using Codice.Client.BaseCommands;
using Codice.Client.Common.Locks;
using Codice.Client.Common;

namespace PlasticGui.WorkspaceWindow.Locks
{
    public class FillLocksTable
    {
        public interface ILocksList
        {
            void Fill(LockInfoList lockInfoList, Filter filter);
        }

        public interface IShowContentView
        {
            void ShowEmptyStatePanel(string explanationText);
            void ShowErrorPanel(string errorText);
            void ShowContentPanel();
        }

        /// <summary>
        /// True from the start of FillTable until its after-operation delegate finishes, including
        /// when the load fails.
        /// </summary>
        public bool IsUpdating { get { return mIsUpdating; } }

        bool mIsUpdating = false;

        readonly IGetFilter mGetFilter;
        readonly IShowContentView mShowContentView;

        public FillLocksTable(
            IGetFilter getFilter,
            IShowContentView showContentView)
        {
            mGetFilter = getFilter;
            mShowContentView = showContentView;
        }

        public void FillTable(
            RepositorySpec repSpec,
            ILocksList locksList,
            IProgressControls progressControls)
        {
            if (mIsUpdating)
                return;

            mIsUpdating = true;

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingLocks));

            LockInfoList lockInfoList = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    List<LockInfo> locks = Plastic.API.ListLocks(repSpec);

                    LoadBranchesAndUsersCache(repSpec, locks);

                    lockInfoList = new LockInfoList(repSpec, locks);

                    // The date comparer orders oldest first, so passing false reverses the list
                    // and puts the newest lock first.
                    lockInfoList.Sort(
                        PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn),
                        false);
                },
                /*afterOperationDelegate*/ delegate
                {
                    try
                    {
                        progressControls.HideProgress();

                        // On failure the table is left unchanged and only the error panel is
                        // shown.
                        if (waiter.Exception != null)
                        {
                            mShowContentView.ShowErrorPanel(waiter.Exception.Message);
                            return;
                        }

                        locksList.Fill(lockInfoList, mGetFilter.Get());

                        ShowContentOrEmptyStatePanel(lockInfoList.GetLocks());
                    }
                    finally
                    {
                        mIsUpdating = false;
                    }
                });
        }

        public void ShowContentOrEmptyStatePanel(IEnumerable<LockInfo> items)
        {
            // Example: with no locks and an empty filter the panel says no locks were created yet;
            // with a non-empty filter it says none match the filters.
            if (items.Count() > 0)
            {
                mShowContentView.ShowContentPanel();
                return;
            }

            mShowContentView.ShowEmptyStatePanel(
                mGetFilter.Get().IsEmpty ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.NoLocksCreatedYet) : 
                    PlasticLocalization.GetString(PlasticLocalization.Name.NoLocksMatchingFilters));
        }

        static void LoadBranchesAndUsersCache(
            RepositorySpec repSpec, List<LockInfo> infos)
        {
            foreach(LockInfo info in infos)
            {
                // Both branch ids are queued for each lock, and LoadQueuedBranches then resolves
                // all queued ids together.
                BranchInfoCache.QueueBranchToLoad(repSpec, info.HolderBranchId);
                BranchInfoCache.QueueBranchToLoad(repSpec, info.DestinationBranchId);

                Plastic.API.GetUserName(repSpec.Server, new SEID(info.SEIDData, false));
            }

            BranchInfoCache.LoadQueuedBranches();
        }
    }
}
