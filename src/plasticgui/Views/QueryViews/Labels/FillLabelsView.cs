/*
 * Loads the labels a workspace's query returns on a background thread and shows them in a table,
 * applying the date, branch and user display filters kept in the workspace UI configuration.
 * InitializeFiltersAndFillView loads that configuration once and then calls FillView. FillView
 * runs the query, resolves owners and branches, and refreshes the names stored in the filters,
 * then on completion fills the table, filters panel, query panel and help panel. UpdateView
 * re-filters the cached labels without querying again. ShowContentOrEmptyState chooses between the
 * content panel and an empty-state message. The cached mLabels, mBranches, mRepSpec and mConfig
 * are shared by all of these, and mbIsUpdating stops a second fill from starting while one is
 * running.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.Help;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;
using PlasticGui.WorkspaceWindow.QueryViews;

namespace PlasticGui.WorkspaceWindow.Views.QueryViews.Labels
{
    public class FillLabelsView : IGetRepositorySpec
    {
        public bool IsUpdating { get { return mbIsUpdating; } }

        public FillLabelsView(
            WorkspaceInfo wkInfo,
            GuiHelp guiHelp,
            GuiHelpEvents guiHelpEvents,
            IGetQueryText getQueryText,
            IGetFilterText getFilterText,
            IShowContentView showContentView)
        {
            mWkInfo = wkInfo;
            mGuiHelp = guiHelp;
            mGuiHelpEvents = guiHelpEvents;
            mGetQueryText = getQueryText;
            mGetFilterText = getFilterText;
            mShowContentView = showContentView;
        }

        /// <summary>
        /// Loads the UI configuration at most once. If it is already loaded, or there is no filters
        /// panel to give it to, the view is filled straight away. Otherwise the configuration is
        /// read on a background thread and the fill runs afterwards.
        /// </summary>
        public void InitializeFiltersAndFillView(
            IPlasticTable<object> table,
            IProgressControls progressControls,
            ShowHelp.IHelpPanel helpPanel,
            IFiltersPanel filtersPanel,
            IQueryPanel queryPanel,
            List<object> labelsToSelect)
        {
            if (mConfig != null || filtersPanel == null)
            {
                FillView(table, progressControls, helpPanel, filtersPanel, queryPanel, labelsToSelect);
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingFilters));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    mConfig = WorkspaceUIConfiguration.Get(mWkInfo);
                    filtersPanel.SetWorkspaceUIConfiguration(mConfig);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // A failure to load the configuration is shown to the user, and the view is
                    // then not filled at all.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    FillView(
                        table, progressControls,
                        helpPanel,
                        filtersPanel, queryPanel,
                        labelsToSelect);
                });
        }

        /// <summary>
        /// Re-running the query is the only path that refreshes mLabels, mBranches and mRepSpec.
        /// UpdateView and ShowContentOrEmptyState work from whatever this method stored last.
        /// </summary>
        public void FillView(
            IPlasticTable<object> table,
            IProgressControls progressControls,
            ShowHelp.IHelpPanel helpPanel,
            IFiltersPanel filtersPanel,
            IQueryPanel queryPanel,
            List<object> labelsToSelect)
        {
            // A call that arrives while a fill is in progress is dropped rather than queued.
            if (mbIsUpdating)
                return;

            string query = mGetQueryText.Get();
            // When the typed query is not the one the saved date filter would produce, the saved
            // filters and the query disagree. The user then chooses between resetting the filters
            // and cancelling the fill.
            if (mConfig != null &&
                QueryViewsOperations.ShouldResetDisplayFilters(
                    query,
                    QueryConstants.LabelsBeginningQuery,
                    mConfig.LabelsViewFilters))
            {
                if (!FilterWarningDialog.UserWantsToResetFilters())
                    return;

                ResetFilters(mWkInfo);
            }

            mbIsUpdating = true;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingLabels));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            QueryResult queryResult = null;

            List<ResolvedUser> availableUsers = new List<ResolvedUser>();
            ResolvedUser currentUser = null;

            BranchInfo currentBranch = null;

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    queryResult = Plastic.API.FindQuery(mWkInfo, query);

                    // A result from a single repository gives plain label infos. Results from
                    // several repositories give extended infos, which UpdateView's filtering
                    // unwraps.
                    mLabels = queryResult.RepInfos.Length == 1 ?
                        ViewQueryResult.BuildRepObjectInfos(queryResult) :
                        ViewQueryResult.BuildExtendedRepObjectInfos(queryResult);

                    // mRepSpec stays null unless exactly one repository answered. GetServer then
                    // falls back to the workspace's root repository.
                    mRepSpec = queryResult.RepInfos.Length == 1 ?
                        queryResult.RepInfos[0].GetRepSpec() : null;

                    // Without a configuration there are no filters to feed, so user, branch and
                    // working-branch lookups are skipped and mBranches keeps its previous
                    // contents.
                    if (mConfig == null)
                        return;

                    availableUsers.AddRange(QueryViewsOperations.ResolveUsers(queryResult));
                    QueryViewsOperations.UpdateFilterUserNames(
                        mConfig, mConfig.LabelsViewFilters.UserFilter, availableUsers);
                    // The current user is looked up on the server of the queried repository, so
                    // the filters panel can offer it as the "me" choice.
                    currentUser = Plastic.API.GetCurrentUser(GetServer(mWkInfo, mRepSpec));

                    currentBranch = GetWorkingBranch(mWkInfo);
                    // This must run before the branch names are refreshed, because it may replace
                    // the branch filter and save the configuration.
                    UpdateWorkingBranchInBranchFilter(currentBranch, mWkInfo);

                    mBranches = QueryViewsOperations.LoadBranchesFromQueryResult(queryResult);
                    UpdateFilterBranchNames(mConfig, mBranches);
                },
                /*afterOperationDelegate*/ delegate
                {
                    try
                    {
                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }

                        // Result holds one list per repository, so this event is recorded only
                        // when more than one repository answered.
                        if (queryResult.Result.Length > 1)
                        {
                            mGuiHelpEvents.AddGuiEvent(
                                "labels-no-empty",
                                DateTime.Now);
                        }

                        UpdateView(table, labelsToSelect);

                        if (filtersPanel != null)
                        {
                            filtersPanel.SetData(
                                UserFilterModel.ToModel(availableUsers),
                                UserFilterModel.ToModel(currentUser),
                                BranchFilterModel.ToModel(mBranches, currentBranch),
                                BranchFilterModel.ToModel(currentBranch),
                                null);
                            filtersPanel.LoadConfiguration();
                        }

                        // A saved date filter is turned back into query text, so the query panel
                        // shows the query that matches the filter. For example, a one-week filter
                        // shows "find label where date > '1 weeks ago'".
                        if (mConfig != null &&
                            mConfig.LabelsViewFilters.DateFilter != null)
                        {
                            queryPanel.LoadQuery(
                                QueryConstants.BuildQueryFromDateFilter(
                                    QueryConstants.LabelsBeginningQuery,
                                    mConfig.LabelsViewFilters.DateFilter));
                        }

                        // The help panel gets the count of all loaded labels, before the display
                        // filters are applied.
                        ShowHelp.ForQueryView(
                            mWkInfo,
                            mGuiHelp,
                            ViewType.LabelsView,
                            mLabels.Count,
                            mGetFilterText.Get(),
                            query,
                            helpPanel,
                            false);
                    }
                    finally
                    {
                        // This runs even on an error or an early return, so the progress bar is
                        // hidden and the next FillView is allowed.
                        progressControls.HideProgress();
                        mbIsUpdating = false;
                    }
                });
        }

        /// <summary>
        /// Returns the repository of the last fill. It is null before any fill or when the query
        /// spanned several repositories.
        /// </summary>
        RepositorySpec IGetRepositorySpec.Get()
        {
            return mRepSpec;
        }

        /// <summary>
        /// Filters the cached labels by the saved branch and user filters. When no configuration is
        /// loaded the filters are null and every label is kept. The table then applies the filter
        /// text and selects labelsToSelect.
        /// </summary>
        public void UpdateView(
            IPlasticTable<object> table,
            List<object> labelsToSelect = null)
        {
            List<object> realToShow = QueryViewsOperations.FilterObjects(
                mLabels,
                mBranches,
                GetLabelsViewFilters(mConfig));

            table.FillEntriesAndSelectRows(realToShow, labelsToSelect, mGetFilterText.Get());
        }

        /// <summary>
        /// An empty list is shown as "no labels matching filters", with a reset button, when filter
        /// text, a saved filter or a non-default query is active. Otherwise it reads as "no labels
        /// created yet". For example, the query "find label where date &gt; '1 weeks ago'" with no
        /// results counts as filtered.
        /// </summary>
        public void ShowContentOrEmptyState(IEnumerable<object> items)
        {
            if (mShowContentView == null)
                return;

            if (items.Count() > 0)
            {
                mShowContentView.ShowContentPanel();
                return;
            }

            bool isDefaultQuery = mGetQueryText.Get() == QueryConstants.LabelsBeginningQuery;

            bool hasFiltersApplied = HasFiltersApplied() || !isDefaultQuery;

            mShowContentView.ShowEmptyStatePanel(
                hasFiltersApplied ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.NoLabelsMatchingFilters) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.NoLabelsCreatedYet),
                hasFiltersApplied);
        }

        /// <summary>
        /// The filter text is always cleared. The three saved filters are cleared and written back
        /// to disk only when a configuration is loaded.
        /// </summary>
        public void ResetFilters(WorkspaceInfo wkInfo)
        {
            mGetFilterText.Clear();

            if (mConfig == null)
                return;

            mConfig.LabelsViewFilters.DateFilter = null;
            mConfig.LabelsViewFilters.BranchFilter = null;
            mConfig.LabelsViewFilters.UserFilter = null;
            mConfig.Save(wkInfo);
        }

        /// <summary>
        /// Checks the filter text first, so it can report true even when no configuration is
        /// loaded.
        /// </summary>
        bool HasFiltersApplied()
        {
            if (!string.IsNullOrEmpty(mGetFilterText.Get()))
                return true;

            if (mConfig == null)
                return false;

            if (mConfig.LabelsViewFilters.DateFilter != null)
                return true;

            if (mConfig.LabelsViewFilters.BranchFilter != null)
                return true;

            if (mConfig.LabelsViewFilters.UserFilter != null)
                return true;

            return false;
        }

        /// <summary>
        /// Keeps a "working branch" filter pointing at the branch the workspace is on now. If the
        /// filter does not contain the current branch's GUID, it is replaced by a one-branch filter
        /// and the configuration is saved.
        /// </summary>
        void UpdateWorkingBranchInBranchFilter(BranchInfo workingBranchInfo, WorkspaceInfo wkInfo)
        {
            if (workingBranchInfo == null || mConfig == null)
                return;

            if (!QueryViewsOperations.IsWorkingBranchFilter(mConfig.LabelsViewFilters.BranchFilter))
                return;

            if (mConfig.LabelsViewFilters.BranchFilter.Contains(workingBranchInfo.GUID))
                return;

            mConfig.LabelsViewFilters.BranchFilter =
                new BranchFilter(
                    new List<Guid> { workingBranchInfo.GUID },
                    new List<string> { workingBranchInfo.Name },
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.FilterWorkingBranchButton));

            mConfig.Save(wkInfo);
        }

        /// <summary>
        /// Refreshes the display names stored in the labels branch filter and in every saved branch
        /// filter from the branches just loaded.
        /// </summary>
        static void UpdateFilterBranchNames(
            WorkspaceUIConfiguration config,
            List<BranchInfo> branches)
        {
            if (config == null)
                return;

            if (config.LabelsViewFilters.BranchFilter != null)
            {
                config.LabelsViewFilters.BranchFilter.UpdateBranchNames(branches);
            }

            foreach (BranchFilter branchFilter in config.BranchFilters)
            {
                branchFilter.UpdateBranchNames(branches);
            }
        }

        static string GetServer(WorkspaceInfo wkInfo, RepositorySpec repSpec)
        {
            if (repSpec != null)
                return repSpec.Server;

            return Plastic.API.GetRootRepositoryInfo(wkInfo).Server;
        }

        /// <summary>
        /// Returns null for a missing or temporary workspace. In that case the working-branch
        /// filter is left as it is.
        /// </summary>
        static BranchInfo GetWorkingBranch(WorkspaceInfo wkInfo)
        {
            WorkingObjectInfo wkInfoResult = QueryViewsOperations.CalculateWorkingObject(wkInfo);

            if (wkInfoResult == null)
                return null;

            return wkInfoResult.BranchInfo; 
        }

        static DisplayFilters GetLabelsViewFilters(WorkspaceUIConfiguration config)
        {
            if (config == null)
                return null;

            return config.LabelsViewFilters;
        }

        /// <summary>
        /// Null until InitializeFiltersAndFillView loads it. While null, filtering, user resolution
        /// and branch loading are all skipped.
        /// </summary>
        WorkspaceUIConfiguration mConfig;
        RepositorySpec mRepSpec;

        /// <summary>
        /// Holds either plain label infos or extended infos, depending on how many repositories the
        /// last query covered.
        /// </summary>
        List<object> mLabels = new List<object>();
        List<BranchInfo> mBranches = new List<BranchInfo>();

        /// <summary>
        /// Set only by FillView, and cleared in its completion handler.
        /// </summary>
        bool mbIsUpdating = false;

        readonly WorkspaceInfo mWkInfo;
        readonly GuiHelp mGuiHelp;
        readonly GuiHelpEvents mGuiHelpEvents;

        readonly IGetQueryText mGetQueryText;
        readonly IGetFilterText mGetFilterText;
        readonly IShowContentView mShowContentView;

        public interface IShowContentView
        {
            void ShowContentPanel();
            void ShowEmptyStatePanel(string explanationText, bool showResetFilterButton);
        }
    }
}
