/*
 * Loads the shelves of a workspace with a find query on a background thread, filters them by the
 * saved display filters, and pushes the result into a list, a filters panel and a query panel.
 * InitializeFiltersAndFillView loads the workspace UI configuration in the background once, when a
 * filters panel is given, and then calls FillView; later calls go straight to FillView. FillView
 * fills mShelves, mBranches, mRepSpec and mCurrentUser in the worker delegate and applies them in
 * the after-operation delegate. UpdateView, ShowContentOrEmptyState and ResetFilters then work on
 * that cached state and the saved configuration without querying again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common.EventTracking;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow.QueryViews.Shelves
{
    /// <summary>
    /// The explicit IGetRepositorySpec.Get returns the repository of the last query, or null when
    /// its results came from several repositories.
    /// </summary>
    public class FillShelvesView : IGetRepositorySpec
    {
        public interface IShelvesList
        {
            void Fill(List<object> shelves, ChangesetInfo shelveToSelect, Filter filter);
        }

        public interface IShowContentView
        {
            void ShowContentPanel();
            void ShowEmptyStatePanel(string explanationText, bool showResetFilterButton);
        }

        public bool IsUpdating { get { return mbIsUpdating; } }

        public FillShelvesView(
            WorkspaceInfo wkInfo, IGetQueryText getQueryText, IGetFilter getFilter,
            IShowContentView showContentView)
        {
            mWkInfo = wkInfo;
            mGetQueryText = getQueryText;
            mGetFilter = getFilter;
            mShowContentView = showContentView;
        }

        public void InitializeFiltersAndFillView(
            IShelvesList shelvesList,
            IProgressControls progressControls,
            IFiltersPanel filtersPanel, IQueryPanel queryPanel,
            ChangesetInfo shelveToSelect)
        {
            // The configuration is loaded at most once. With no filters panel, mConfig stays null
            // and every saved filter is ignored.
            if (mConfig != null || filtersPanel == null)
            {
                FillView(
                    shelvesList, progressControls,
                    filtersPanel, queryPanel, shelveToSelect);
                return;
            }

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingFilters));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // This runs on the worker thread; mConfig is assigned before the after-operation
                // delegate calls FillView, so that call sees it.
                mConfig = WorkspaceUIConfiguration.Get(mWkInfo);

                filtersPanel.SetWorkspaceUIConfiguration(mConfig);
            },
            /*afterOperationDelegate*/ delegate
            {
                progressControls.HideProgress();

                // On a load failure the view is not filled at all.
                if (waiter.Exception != null)
                {
                    ExceptionsHandler.DisplayException(waiter.Exception);
                    return;
                }

                FillView(
                    shelvesList, progressControls,
                    filtersPanel, queryPanel, shelveToSelect);
            });
        }

        public void FillView(
            IShelvesList shelvesList,
            IProgressControls progressControls,
            IFiltersPanel filtersPanel, IQueryPanel queryPanel,
            ChangesetInfo shelveToSelect)
        {
            // A call made while a fill is running is dropped, not queued.
            if (mbIsUpdating)
                return;

            string query = mGetQueryText.Get();

            if (mConfig != null)
            {
                // When the typed query conflicts with the active display filters, the user is
                // asked; declining aborts the whole refresh.
                if (QueryViewsOperations.ShouldResetDisplayFilters(
                    query, "find shelves",
                    mConfig.ShelvesViewFilters))
                {
                    if (!FilterWarningDialog.UserWantsToResetFilters())
                        return;

                    // The user filter is cleared here too, unlike ResetFilters, which sets it back
                    // to the current user.
                    mConfig.ShelvesViewFilters.DateFilter = null;
                    mConfig.ShelvesViewFilters.BranchFilter = null;
                    mConfig.ShelvesViewFilters.UserFilter = null;

                    mConfig.Save(mWkInfo);
                }
            }

            // Set only after the confirmation, so a declined prompt leaves the flag false; the
            // finally block below clears it.
            mbIsUpdating = true;

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingShelves));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            // Both locals are filled by the worker delegate and read by the after-operation
            // delegate.
            List<ResolvedUser> availableUsers = new List<ResolvedUser>();
            WorkingObjectInfo workingObjectInfo = null;

            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                QueryResult queryResult = Plastic.API.FindQuery(
                    mWkInfo, query);

                // Results from one repository become plain objects; results spanning several
                // repositories become extended objects.
                mShelves = queryResult.RepInfos.Length == 1 ?
                    ViewQueryResult.BuildRepObjectInfos(queryResult) :
                    ViewQueryResult.BuildExtendedRepObjectInfos(queryResult);

                // The order returned by the query is reversed before display.
                mShelves.Reverse();

                // Null unless exactly one repository answered; GetServer then falls back to the
                // workspace's root repository.
                mRepSpec = queryResult.RepInfos.Length == 1 ?
                    queryResult.RepInfos[0].GetRepSpec() : null;

                workingObjectInfo = QueryViewsOperations.CalculateWorkingObject(mWkInfo);

                // Without a configuration, users, branches and the current user are not loaded;
                // mBranches and mCurrentUser keep their previous values.
                if (mConfig == null)
                    return;

                availableUsers.AddRange(
                    QueryViewsOperations.ResolveUsers(queryResult));

                // Refreshes the display names stored in the saved user filter from the users
                // resolved in this result.
                QueryViewsOperations.UpdateFilterUserNames(
                    mConfig, mConfig.ShelvesViewFilters.UserFilter, availableUsers);

                mCurrentUser = Plastic.API.GetCurrentUser(
                    GetServer(mWkInfo, mRepSpec));

                mBranches = QueryViewsOperations.LoadBranchesFromQueryResult(queryResult);

                UpdateFilterBranchNames(mConfig, mBranches);

                // With no working object there is no branch to track, so the working-branch filter
                // is left as saved.
                if (workingObjectInfo == null)
                    return;

                UpdateWorkingBranchInBranchFilter(
                    workingObjectInfo.BranchInfo, mWkInfo);

            },
            /*afterOperationDelegate*/ delegate
            {
                // The try/finally hides the progress and clears mbIsUpdating even if updating the
                // list or panels throws.
                try
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    UpdateView(shelvesList, shelveToSelect);

                    if (filtersPanel != null)
                    {
                        // May be null when no working object was found; it is passed to the branch
                        // filter models as is.
                        BranchInfo workingBranch = GetBranch(workingObjectInfo);

                        filtersPanel.SetData(
                            UserFilterModel.ToModel(availableUsers),
                            UserFilterModel.ToModel(mCurrentUser),
                            BranchFilterModel.ToModel(mBranches, workingBranch),
                            BranchFilterModel.ToModel(workingBranch),
                            null);

                        filtersPanel.LoadConfiguration();
                    }

                    // A saved date filter is rebuilt into query text and loaded into the query
                    // panel, so the text shown matches the filter.
                    if (mConfig != null && mConfig.ShelvesViewFilters.DateFilter != null)
                    {
                        queryPanel.LoadQuery(
                            QueryConstants.BuildQueryFromDateFilter(
                                "find shelves",
                                mConfig.ShelvesViewFilters.DateFilter));
                    }
                }
                finally
                {
                    progressControls.HideProgress();

                    mbIsUpdating = false;
                }
            });
        }

        public void UpdateView(
            IShelvesList shelvesList,
            ChangesetInfo shelveToSelect = null)
        {
            // Filters the cached shelves without a new server query, so it can be called again
            // after a filter change.
            List<object> filtered = QueryViewsOperations.FilterObjects(
                mShelves, mBranches, GetShelvesViewFilters(mConfig));

            shelvesList.Fill(filtered, shelveToSelect, mGetFilter.Get());
        }

        public void ShowContentOrEmptyState(IEnumerable<object> items)
        {
            // Count() enumerates the whole sequence just to test for emptiness.
            if (items.Count() > 0)
            {
                mShowContentView.ShowContentPanel();
                return;
            }

            // Only the exact default text counts as general; any edit makes the empty state say
            // nothing matches.
            bool isGeneralQuery =
                mGetQueryText.Get() == "find shelves";

            // With filters or a custom query, the panel says nothing matches and offers a reset
            // button; otherwise it says no shelves exist yet and shows no button.
            bool showResetFilterButton = HasFiltersApplied() || !isGeneralQuery;
            mShowContentView.ShowEmptyStatePanel(
                showResetFilterButton ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.NoShelvesMatchingFilters) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.NoShelvesCreatedYet),
                showResetFilterButton);
        }

        /// <summary>
        /// Clears the text filter, date and branch filters, sets the user filter to the current
        /// user, and saves. That is exactly the state HasFiltersApplied treats as unfiltered.
        /// </summary>
        public void ResetFilters(WorkspaceInfo wkInfo)
        {
            mGetFilter.Clear();

            if (mConfig == null)
                return;

            mConfig.ShelvesViewFilters.DateFilter = null;
            mConfig.ShelvesViewFilters.BranchFilter = null;

            List<SEID> currentUserFilter = new List<SEID>();
            // If the current user is not resolved yet, the filter gets no SEIDs, and
            // HasFiltersApplied will then count it as applied.
            if (mCurrentUser != null)
            {
                currentUserFilter.Add(mCurrentUser.User);
            }

            mConfig.ShelvesViewFilters.UserFilter = new UserFilter(
                currentUserFilter,
                PlasticLocalization.GetString(PlasticLocalization.Name.FilterByMeButton));

            mConfig.Save(wkInfo);
        }

        RepositorySpec IGetRepositorySpec.Get()
        {
            return mRepSpec;
        }

        /// <summary>
        /// A text filter, a date or branch filter, or any user filter other than the current user
        /// counts as applied. A null user filter also counts, because IsCurrentUserFilter returns
        /// false for it.
        /// </summary>
        bool HasFiltersApplied()
        {
            if (!string.IsNullOrEmpty(mGetFilter.Get().FilterString))
                return true;

            if (mConfig == null)
                return false;

            if (mConfig.ShelvesViewFilters.DateFilter != null)
                return true;

            if (mConfig.ShelvesViewFilters.BranchFilter != null)
                return true;

            if (!IsCurrentUserFilter(mConfig.ShelvesViewFilters.UserFilter))
                return true;

            return false;
        }

        /// <summary>
        /// Matches only the shape ResetFilters writes: one SEID equal to the current user, named
        /// with the localized "by me" label.
        /// </summary>
        bool IsCurrentUserFilter(UserFilter filter)
        {
            if (filter == null)
                return false;

            if (mCurrentUser == null)
                return false;

            if (filter.Seids.Count != 1)
                return false;

            if (filter.FilterName != PlasticLocalization.GetString(PlasticLocalization.Name.FilterByMeButton))
                return false;

            return filter.Seids[0].Equals(mCurrentUser.User);
        }

        /// <summary>
        /// Keeps a working-branch filter pointing at the branch the workspace is on. When the saved
        /// filter is a working-branch filter without the current branch GUID, it is replaced with a
        /// one-branch filter for that branch and saved.
        /// </summary>
        void UpdateWorkingBranchInBranchFilter(
            BranchInfo workingBranchInfo, WorkspaceInfo wkInfo)
        {
            if (workingBranchInfo == null)
                return;

            if (mConfig == null)
                return;

            if (!QueryViewsOperations.IsWorkingBranchFilter(
                mConfig.ShelvesViewFilters.BranchFilter))
                return;

            // Already tracking the current branch, so nothing is rewritten or saved.
            if (mConfig.ShelvesViewFilters.BranchFilter.Contains(
                workingBranchInfo.GUID))
                return;

            mConfig.ShelvesViewFilters.BranchFilter =
                new BranchFilter(
                    new List<System.Guid>() { workingBranchInfo.GUID },
                    new List<string>() { workingBranchInfo.Name },
                    PlasticLocalization.GetString(PlasticLocalization.Name.FilterWorkingBranchButton));

            mConfig.Save(wkInfo);
        }

        /// <summary>
        /// Refreshes stored branch names from the loaded branches, both in the shelves view filter
        /// and in every entry of config.BranchFilters.
        /// </summary>
        static void UpdateFilterBranchNames(
            WorkspaceUIConfiguration config,
            List<BranchInfo> branches)
        {
            if (config == null)
                return;

            if (config.ShelvesViewFilters.BranchFilter != null)
            {
                config.ShelvesViewFilters.BranchFilter.UpdateBranchNames(
                    branches);
            }

            foreach (BranchFilter branchFilter in config.BranchFilters)
            {
                branchFilter.UpdateBranchNames(branches);
            }
        }

        static string GetServer(WorkspaceInfo wkInfo, RepositorySpec repSpec)
        {
            // The fallback asks the server for the workspace's root repository, adding a call
            // whenever mRepSpec is null.
            return repSpec != null ? repSpec.Server : Plastic.API.GetRootRepositoryInfo(wkInfo).Server;
        }

        static BranchInfo GetBranch(WorkingObjectInfo workingObjectInfo)
        {
            if (workingObjectInfo == null)
                return null;

            return workingObjectInfo.BranchInfo;
        }

        static DisplayFilters GetShelvesViewFilters(WorkspaceUIConfiguration config)
        {
            if (config == null)
                return null;

            return config.ShelvesViewFilters;
        }

        /// <summary>
        /// Cached results of the last successful fill, replaced on each fill and read by
        /// UpdateView.
        /// </summary>
        List<object> mShelves = new List<object>();
        List<BranchInfo> mBranches = new List<BranchInfo>();

        /// <summary>
        /// Reentry guard for FillView; it is true only while a fill is in flight.
        /// </summary>
        bool mbIsUpdating = false;

        /// <summary>
        /// Null until InitializeFiltersAndFillView loads it; while null, all saved-filter logic is
        /// skipped.
        /// </summary>
        WorkspaceUIConfiguration mConfig;
        Codice.CM.Common.RepositorySpec mRepSpec;
        /// <summary>
        /// Stays null when the configuration was never loaded.
        /// </summary>
        ResolvedUser mCurrentUser;
        readonly WorkspaceInfo mWkInfo;
        readonly IGetQueryText mGetQueryText;
        readonly IGetFilter mGetFilter;
        readonly IShowContentView mShowContentView;
    }
}
