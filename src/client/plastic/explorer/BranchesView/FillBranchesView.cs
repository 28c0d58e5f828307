/*
 * Loads branches into a branches view through a query, shows them as a flat list or a parent/child
 * tree, and keeps the view's filters in step. InitializeFiltersAndFillView loads the workspace UI
 * configuration once on a worker thread. FillView then prepares the query text and runs it off the
 * UI thread, caching the results, the working branch and the repository spec. On completion it
 * builds the tree and passes data to the filters and help panels. UpdateView and SwitchViewMode
 * reuse the cached results without querying again, and mbIsUpdating rejects overlapping fills.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.Help;
using static PlasticGui.Help.ShowHelp;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;
using PlasticGui.WorkspaceWindow.Open;
using PlasticGui.WorkspaceWindow.Update;
using Plastic = PlasticGui.Plastic;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    /// <summary>
    /// Exposes the repository spec and working branch captured by the last fill; the spec is null
    /// when the results span several repositories.
    /// </summary>
    public class FillBranchesView : IGetRepositorySpec, IGetWorkingObject
    {
        /// <summary>
        /// The checked state selects the hidden-branch empty-state wording. It is unchecked when
        /// the plain branch query is used or hidden branches are not supported.
        /// </summary>
        public interface IShowHiddenBranchesButton
        {
            bool IsChecked { get; set; }
        }

        public interface IShowContentView
        {
            void ShowContentPanel();
            void ShowEmptyStatePanel(string explanationText, bool showResetFilterButton);
        }

        /// <summary>
        /// True from the moment FillView starts a query until its completion delegate finishes.
        /// </summary>
        public bool IsUpdating { get { return mbIsUpdating; } }

        public enum ViewMode { List, Tree }

        /// <summary>
        /// Only stores collaborators; the configuration, branches and tree stay unset until the
        /// first fill. The hidden-branches button and content view may be null, and the code checks
        /// for that before using them.
        /// </summary>
        public FillBranchesView(
            WorkspaceInfo wkInfo,
            GuiHelp guiHelp,
            GuiHelpEvents guiHelpEvents,
            IShowHiddenBranchesButton showHiddenBranchesButton,
            IGetQueryText getQueryText,
            IGetFilter getFilter,
            IShowContentView showContentView)
        {
            mWkInfo = wkInfo;
            mGuiHelp = guiHelp;
            mGuiHelpEvents = guiHelpEvents;
            mShowHiddenBranchesButton = showHiddenBranchesButton;
            mGetQueryText = getQueryText;
            mGetFilter = getFilter;
            mShowContentView = showContentView;
        }

        /// <summary>
        /// Returns the branch set by the last fill or by UpdateWorkingObject; it is null before
        /// either, or after a fill that ran without a workspace.
        /// </summary>
        public BranchInfo GetWorkingBranch()
        {
            lock (mWorkingBranchInfoLock)
            {
                return mWorkingBranchInfo;
            }
        }

        public void InitializeFiltersAndFillView(
            IPlasticTree<BranchTreeNode> table,
            IProgressControls progressControls,
            IHelpPanel helpPanel,
            IFiltersPanel filtersPanel,
            IQueryPanel queryPanel,
            List<IPlasticTreeNode> branchesToSelect,
            ViewMode viewMode,
            bool currentShowHiddenBranches,
            bool? newShowHiddenBranches = null,
            DateFilter currentDateFilter = null,
            DateFilter newDateFilter = null)
        {
            // The configuration is loaded only once; when it is already loaded, or there is no
            // filters panel to receive it, the fill runs directly.
            if (mConfig != null || filtersPanel == null)
            {
                FillView(
                    table, progressControls, helpPanel, filtersPanel, queryPanel,
                    branchesToSelect, viewMode, currentShowHiddenBranches, newShowHiddenBranches,
                    currentDateFilter, newDateFilter);
                return;
            }

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingFilters));

            // Reading the configuration and handing it to the filters panel both happen on the
            // worker thread, and FillView runs only if neither throws.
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

                    // If the read throws, mConfig stays null and a later call tries to load it
                    // again.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    FillView(
                        table, progressControls, helpPanel, filtersPanel, queryPanel,
                        branchesToSelect, viewMode, currentShowHiddenBranches, newShowHiddenBranches,
                        currentDateFilter, newDateFilter);
                });
        }

        /// <summary>
        /// Returns false without querying when a fill is already running or the user declines to
        /// drop a custom query. True only means a background query was started, not that it
        /// succeeded.
        /// </summary>
        public bool FillView(
            IPlasticTree<BranchTreeNode> table,
            IProgressControls progressControls,
            IHelpPanel helpPanel,
            IFiltersPanel filtersPanel,
            IQueryPanel queryPanel,
            List<IPlasticTreeNode> branchesToSelect,
            ViewMode viewMode,
            bool currentShowHiddenBranches,
            bool? newShowHiddenBranches = null,
            DateFilter currentDateFilter = null,
            DateFilter newDateFilter = null)
        {
            if (mbIsUpdating)
                return false;

            string query;
            if (!TryPrepareQueryForFillView(
                queryPanel, currentShowHiddenBranches, newShowHiddenBranches,
                currentDateFilter, newDateFilter, out query))
                return false;

            // Set only after the query is prepared, so a declined prompt leaves the view free for
            // another fill.
            mbIsUpdating = true;

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.LoadingBranches));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            QueryResult queryResult = null;
            List<ResolvedUser> availableUsers = new List<ResolvedUser>();
            ResolvedUser currentUser = null;

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    queryResult = Plastic.API.FindQuery(mWkInfo, query);

                    // A single-repository result yields plain BranchInfo objects; a
                    // multi-repository result yields extended entries that carry their own
                    // repository spec.
                    mBranches = queryResult.RepInfos.Length == 1 ?
                        ViewQueryResult.BuildRepObjectInfos(queryResult) :
                        ViewQueryResult.BuildExtendedRepObjectInfos(queryResult);

                    // Null for multi-repository results, which makes GetServer fall back to the
                    // workspace's root repository.
                    mRepSpec = queryResult.RepInfos.Length == 1 ? queryResult.RepInfos[0].GetRepSpec() : null;

                    // Users are resolved only when the configuration is loaded, because they feed
                    // the saved user filter.
                    if (mConfig != null)
                    {
                        availableUsers.AddRange(QueryViewsOperations.ResolveUsers(queryResult));

                        QueryViewsOperations.UpdateFilterUserNames(
                            mConfig, mConfig.DisplayOptions.UserFilter, availableUsers);

                        currentUser = Plastic.API.GetCurrentUser(GetServer(mWkInfo, mRepSpec));
                    }

                    // Without a workspace there is no working branch, and mBranchInfos and the
                    // filter branch names keep their previous values.
                    if (mWkInfo == null)
                        return;

                    BranchInfo workingBranchInfo = GetWorkingBranch(mWkInfo);

                    // Retargets a working-branch filter to the branch just found and saves the
                    // configuration.
                    UpdateWorkingBranchInBranchFilter(workingBranchInfo, mWkInfo);

                    lock (mWorkingBranchInfoLock)
                    {
                        mWorkingBranchInfo = workingBranchInfo;
                    }

                    // Flattened to BranchInfo so branch filters can match names and ids whatever
                    // shape the result had.
                    mBranchInfos = GetBranchInfos(mBranches);

                    UpdateFilterBranchNames(
                        mConfig,
                        mBranchInfos);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // The finally block clears the progress display and the updating flag on every
                    // path, including errors and early returns.
                    try
                    {
                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);

                            // When the server rejects the hidden-branches query, the toggle is
                            // turned off and the view refills without hidden branches.
                            if (waiter.Exception is CmException)
                            {
                                CmException ex = (CmException)waiter.Exception;
                                if (ex.KeyMessage == "HIDE_UNHIDE_BRANCH_NOT_SUPPORTED")
                                {
                                    HandleShowHiddenBranchesNotSupportedError(
                                        table, progressControls, helpPanel, filtersPanel, queryPanel,
                                        branchesToSelect, viewMode, currentDateFilter);
                                }
                            }

                            return;
                        }

                        // The help event is recorded only when the result holds more than one
                        // entry.
                        if (queryResult.Result.Length > 1)
                        {
                            mGuiHelpEvents.AddGuiEvent("branches-no-empty", DateTime.Now);
                        }

                        FillItems(table, branchesToSelect, viewMode, mBranches, mRepSpec);

                        // The filters panel receives the resolved users, the current user, every
                        // branch and the working branch, and then reloads its saved configuration.
                        if (filtersPanel != null)
                        {
                            filtersPanel.SetData(
                                UserFilterModel.ToModel(availableUsers),
                                UserFilterModel.ToModel(currentUser),
                                BranchFilterModel.ToModel(mBranchInfos, mWorkingBranchInfo),
                                BranchFilterModel.ToModel(mWorkingBranchInfo),
                                null);

                            filtersPanel.LoadConfiguration();
                        }

                        // Help is chosen from the unfiltered branch count, the text filter and the
                        // query that was run.
                        ShowHelp.ForQueryView(
                            mWkInfo, mGuiHelp, ViewType.BranchesView, mBranches.Count,
                            mGetFilter.Get().FilterString, query, helpPanel, false);
                    }
                    finally
                    {
                        progressControls.HideProgress();
                        mbIsUpdating = false;
                    }
                });

            return true;
        }

        /// <summary>
        /// Works out the query from the panel text and any change to the hidden-branch or date
        /// filters. Returns false only when changed filters meet a custom query that the user wants
        /// to keep.
        /// </summary>
        bool TryPrepareQueryForFillView(
            IQueryPanel queryPanel,
            bool currentShowHiddenBranches,
            bool? newShowHiddenBranches,
            DateFilter currentDateFilter,
            DateFilter newDateFilter,
            out string query)
        {
            // With no date filter passed in, both current and new take the saved one, so the date
            // filter counts as unchanged. Example: saved filter F and two null arguments give
            // current=new=F, so dateFilterChanged is false.
            if (currentDateFilter == null && newDateFilter == null && mConfig != null)
                currentDateFilter = newDateFilter = mConfig.BranchesViewFilters.DateFilter;

            // A null new value means the toggle did not change.
            if (!newShowHiddenBranches.HasValue)
                newShowHiddenBranches = currentShowHiddenBranches;

            query = mGetQueryText.Get();

            // A query is custom when it differs from the one that the current filters would
            // generate.
            bool hasCustomQuery = HasCustomQuery(
                query, currentShowHiddenBranches, currentDateFilter);

            bool dateFilterChanged = currentDateFilter != newDateFilter;
            bool showHiddenBranchesChanged = currentShowHiddenBranches != newShowHiddenBranches;

            // Changed filters rebuild the query, possibly after asking whether to discard a custom
            // one.
            if (dateFilterChanged || showHiddenBranchesChanged)
                return HandleChangedFilters(
                    queryPanel, query, hasCustomQuery, dateFilterChanged,
                    showHiddenBranchesChanged, newShowHiddenBranches,
                    newDateFilter, out query);

            // The bare branch query resets the saved date filter and the hidden toggle; any other
            // query only refreshes the panel's beginning query.
            if (query == "find branch")
                HandleBeginningQuery(queryPanel, query);
            else
                UpdateBeginningQueryFromFilters(queryPanel, newShowHiddenBranches, newDateFilter);
            return true;
        }

        bool HandleChangedFilters(
            IQueryPanel queryPanel,
            string currentQuery,
            bool hasCustomQuery,
            bool dateFilterChanged,
            bool showHiddenBranchesChanged,
            bool? newShowHiddenBranches,
            DateFilter newDateFilter,
            out string query)
        {
            // Starts as the current text, so a declined prompt returns false with the query
            // untouched.
            query = currentQuery;

            if (hasCustomQuery &&
                !FilterWarningDialog.UserWantsToResetQueryForBranchesView(
                    dateFilterChanged, showHiddenBranchesChanged))
            {
                return false;
            }

            // Replaces the query with one built from the new filters and loads it into the panel.
            query = LoadQueryFromFilters(mWkInfo, queryPanel, newShowHiddenBranches, newDateFilter);
            return true;
        }

        /// <summary>
        /// Brings stored state in line with the plain query by clearing and saving the date filter
        /// and unchecking hidden branches.
        /// </summary>
        void HandleBeginningQuery(IQueryPanel queryPanel, string query)
        {
            if (mConfig != null)
            {
                mConfig.BranchesViewFilters.DateFilter = null;
                mConfig.Save(mWkInfo);
            }

            if (mShowHiddenBranchesButton != null)
                mShowHiddenBranchesButton.IsChecked = false;

            if (queryPanel != null)
                queryPanel.UpdateBeginningQuery(query);
        }

        /// <summary>
        /// Reapplies the display filters to the tree that is already built, without a new query.
        /// Does nothing before the first fill has created mTree.
        /// </summary>
        public void UpdateView(
            IPlasticTree<BranchTreeNode> table,
            List<IPlasticTreeNode> branchesToSelect = null)
        {
            if (mTree == null)
                return;

            // The branch and user selections come from the saved configuration; each is null when
            // that filter is not set.
            mTree.ApplyDisplayFilter(
                GetBranchSelection(mConfig, mBranchInfos),
                GetUserSelection(mConfig));

            table.FillItemsAndSelectRows(
                mTree, branchesToSelect, 
                mGetFilter.Get());
        }

        /// <summary>
        /// Chooses between content and an empty-state panel, and does nothing when there is no
        /// content view. items is enumerated to count it, so it must not be null.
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

            // An empty list shown while the hidden-branches toggle is on gets the hidden-branch
            // wording.
            bool showingHiddenBranches =
                mShowHiddenBranchesButton != null && mShowHiddenBranchesButton.IsChecked;

            if (showingHiddenBranches)
            {
                ShowEmptyStateForHiddenBranches();
                return;
            }

            ShowEmptyStateForBranches();
        }

        /// <summary>
        /// Always clears the text filter. The saved date, branch and user filters are cleared and
        /// saved only when both the configuration and the workspace exist.
        /// </summary>
        public void ResetFilters(WorkspaceInfo wkInfo)
        {
            mGetFilter.Clear();

            if (mConfig == null || wkInfo == null)
                return;

            mConfig.BranchesViewFilters.DateFilter = null;
            mConfig.BranchesViewFilters.BranchFilter = null;
            mConfig.BranchesViewFilters.UserFilter = null;

            mConfig.Save(wkInfo);
        }

        /// <summary>
        /// Rebuilds the list or tree from the cached results of the last fill, so switching needs
        /// no new query.
        /// </summary>
        public void SwitchViewMode(IPlasticTree<BranchTreeNode> tree, ViewMode viewMode, List<IPlasticTreeNode> selectedNodes)
        {
            FillItems(tree, selectedNodes, viewMode, mBranches, mRepSpec);
        }

        /// <summary>
        /// Sets the working branch without a full refill and also retargets a working-branch
        /// filter.
        /// </summary>
        public void UpdateWorkingObject(
            BranchInfo workingObject, WorkspaceInfo wkInfo)
        {
            lock (mWorkingBranchInfoLock)
            {
                mWorkingBranchInfo = workingObject;
            }
            UpdateWorkingBranchInBranchFilter(workingObject, wkInfo);
        }

        /// <summary>
        /// Counts the last query's results before any display or text filter; the count is 0 before
        /// the first fill because mBranches starts empty.
        /// </summary>
        public int GetUnfilteredCount()
        {
            return mBranches.Count;
        }

        object IGetWorkingObject.Get()
        {
            lock (mWorkingBranchInfoLock)
            {
                return mWorkingBranchInfo;
            }
        }

        RepositorySpec IGetRepositorySpec.Get()
        {
            return mRepSpec;
        }

        /// <summary>
        /// The reset button appears when any filter is set or the query is not the plain branch
        /// query.
        /// </summary>
        void ShowEmptyStateForBranches()
        {
            bool isFindBranchQuery = mGetQueryText.Get() == "find branch";
            bool showResetFilterButton = HasFiltersApplied() || !isFindBranchQuery;

            mShowContentView.ShowEmptyStatePanel(
                PlasticLocalization.GetString(PlasticLocalization.Name.NoBranchesMatchingFilters),
                showResetFilterButton);
        }

        /// <summary>
        /// Example: the hidden-branches query with no filters shows the no-hidden-branches-found
        /// text without a reset button. Any filter or a different query shows the matching-filters
        /// text with the button.
        /// </summary>
        void ShowEmptyStateForHiddenBranches()
        {
            bool isHiddenBranchesQuery =
                mGetQueryText.Get() == QueryConstants.BuildHiddenBranchesQuery();

            bool filtersApplied = HasFiltersApplied() || !isHiddenBranchesQuery;

            mShowContentView.ShowEmptyStatePanel(filtersApplied ?
                PlasticLocalization.GetString(PlasticLocalization.Name.NoHiddenBranchesMatchingFilters) :
                PlasticLocalization.GetString(PlasticLocalization.Name.NoHiddenBranchesFound),
                filtersApplied);
        }

        /// <summary>
        /// True if the text filter is non-empty or any saved date, branch or user filter is set;
        /// without a configuration, only the text filter counts.
        /// </summary>
        bool HasFiltersApplied()
        {
            if (!mGetFilter.Get().IsEmpty)
                return true;

            if (mConfig == null)
                return false;

            if (mConfig.BranchesViewFilters.DateFilter != null)
                return true;

            if (mConfig.BranchesViewFilters.BranchFilter != null)
                return true;

            if (mConfig.BranchesViewFilters.UserFilter != null)
                return true;

            return false;
        }

        /// <summary>
        /// Acts only when the saved branch filter is a working-branch filter that lacks this
        /// branch's GUID. That filter is then replaced by one holding just this branch, and the
        /// configuration is saved. Example: a filter holding A becomes {B} once the working branch
        /// is B.
        /// </summary>
        void UpdateWorkingBranchInBranchFilter(
            BranchInfo workingBranchInfo, WorkspaceInfo wkInfo)
        {
            if (workingBranchInfo == null || mConfig == null)
                return;

            if (!QueryViewsOperations.IsWorkingBranchFilter(mConfig.BranchesViewFilters.BranchFilter))
                return;

            if (mConfig.BranchesViewFilters.BranchFilter.Contains(workingBranchInfo.GUID))
                return;

            mConfig.BranchesViewFilters.BranchFilter = new BranchFilter(
                new List<Guid>() { workingBranchInfo.GUID },
                new List<string>() { workingBranchInfo.Name },
                PlasticLocalization.GetString(PlasticLocalization.Name.FilterWorkingBranchButton));

            mConfig.Save(wkInfo);
        }

        /// <summary>
        /// Builds a fresh BranchesTree each time and then applies the filters through UpdateView.
        /// </summary>
        void FillItems(
            IPlasticTree<BranchTreeNode> table,
            List<IPlasticTreeNode> branchesToSelect,
            ViewMode viewMode,
            List<object> branches,
            RepositorySpec repSpec)
        {
            mTree = viewMode == ViewMode.Tree ?
                new BranchesTree(BranchTreeNodeBuilder.GenerateTree(repSpec, branches)) :
                new BranchesTree(BranchTreeNodeBuilder.GenerateList(repSpec, branches));

            UpdateView(table, branchesToSelect);
        }

        /// <summary>
        /// Turns hidden branches off and refills with a query built without them.
        /// </summary>
        void HandleShowHiddenBranchesNotSupportedError(
            IPlasticTree<BranchTreeNode> table,
            IProgressControls progressControls,
            IHelpPanel helpPanel,
            IFiltersPanel filtersPanel,
            IQueryPanel queryPanel,
            List<IPlasticTreeNode> branchesToSelect,
            ViewMode viewMode,
            DateFilter currentDateFilter)
        {
            if (mShowHiddenBranchesButton != null)
                mShowHiddenBranchesButton.IsChecked = false;

            string query = LoadQueryFromFilters(
                mWkInfo,
                queryPanel,
                false,
                currentDateFilter);

            // This runs inside the failed fill's completion delegate, where the flag is still
            // true; clearing it lets the nested FillView pass its guard.
            mbIsUpdating = false;

            FillView(
                table, progressControls, helpPanel, filtersPanel, queryPanel,
                branchesToSelect, viewMode, false);
        }

        /// <summary>
        /// Plain string comparison with the query that the current filters would generate.
        /// </summary>
        static bool HasCustomQuery(
            string currentQuery,
            bool currentShowHiddenBranches,
            DateFilter currentDateFilter)
        {
            string beginningQuery = QueryConstants.BuildBranchesQuery(
                currentDateFilter, currentShowHiddenBranches);
            return currentQuery != beginningQuery;
        }

        /// <summary>
        /// Builds the default query for the given filters, treating a null hidden value as false.
        /// It shows that query as the panel's beginning query and returns it even when there is no
        /// panel.
        /// </summary>
        static string UpdateBeginningQueryFromFilters(
            IQueryPanel queryPanel,
            bool? newShowHiddenBranches,
            DateFilter newDateFilter)
        {
            string beginningQuery = QueryConstants.BuildBranchesQuery(
                newDateFilter, newShowHiddenBranches ?? false);

            if (queryPanel != null)
                queryPanel.UpdateBeginningQuery(beginningQuery);
            return beginningQuery;
        }

        /// <summary>
        /// Uses the generated query as both the beginning query and the loaded query. The workspace
        /// default stored for the branches view is a variant built with hidden branches off.
        /// </summary>
        static string LoadQueryFromFilters(
            WorkspaceInfo wkInfo,
            IQueryPanel queryPanel,
            bool? newShowHiddenBranches,
            DateFilter newDateFilter)
        {
            string beginningQuery = UpdateBeginningQueryFromFilters(
                queryPanel, newShowHiddenBranches, newDateFilter);

            string query = QueryConstants.BuildBranchesQuery(
                newDateFilter, false);

            if (queryPanel != null)
                queryPanel.LoadQuery(beginningQuery);

            ViewQueryStorer.Get(wkInfo).SetDefaultQuery(
                ViewType.BranchesView, query);

            return beginningQuery;
        }

        /// <summary>
        /// Unwraps extended entries; any other object type throws on the cast.
        /// </summary>
        static List<BranchInfo> GetBranchInfos(List<object> branches)
        {
            List<BranchInfo> result = new List<BranchInfo>();

            foreach (object branch in branches)
            {
                if (branch is BranchInfo)
                {
                    result.Add((BranchInfo)branch);
                    continue;
                }

                result.Add((BranchInfo)((ViewQueryResult.ExtendedRepObjectInfo)branch).RepObjectInfo);
            }

            return result;
        }

        /// <summary>
        /// Refreshes branch names in the active branch filter and in every saved branch filter from
        /// the latest branch list.
        /// </summary>
        static void UpdateFilterBranchNames(WorkspaceUIConfiguration config, List<BranchInfo> branches)
        {
            if (config == null)
                return;

            if (config.BranchesViewFilters.BranchFilter != null)
            {
                config.BranchesViewFilters.BranchFilter.UpdateBranchNames(branches);
            }

            foreach (BranchFilter branchFilter in config.BranchFilters)
            {
                branchFilter.UpdateBranchNames(branches);
            }
        }

        /// <summary>
        /// Null when there is no configuration or no branch filter; otherwise the filter resolves
        /// its branch ids against branchInfos.
        /// </summary>
        static List<long> GetBranchSelection(
            WorkspaceUIConfiguration config, List<BranchInfo> branchInfos)
        {
            if (config == null)
                return null;

            if (config.BranchesViewFilters.BranchFilter == null)
                return null;

            return config.BranchesViewFilters.BranchFilter.GetBranchIds(branchInfos);
        }

        static List<SEID> GetUserSelection(WorkspaceUIConfiguration config)
        {
            if (config == null)
                return null;

            if (config.BranchesViewFilters.UserFilter == null)
                return null;

            return config.BranchesViewFilters.UserFilter.Seids;
        }

        /// <summary>
        /// Multi-repository results have no repSpec, so the server then comes from the workspace's
        /// root repository.
        /// </summary>
        static string GetServer(WorkspaceInfo wkInfo, RepositorySpec repSpec)
        {
            if (repSpec != null)
                return repSpec.Server;

            return Plastic.API.GetRootRepositoryInfo(wkInfo).Server;
        }

        /// <summary>
        /// Null when no working object can be calculated for the workspace.
        /// </summary>
        static BranchInfo GetWorkingBranch(WorkspaceInfo wkInfo)
        {
            WorkingObjectInfo wkInfoInfo = QueryViewsOperations.CalculateWorkingObject(wkInfo);

            if (wkInfoInfo == null)
                return null;

            return wkInfoInfo.BranchInfo;
        }

        readonly WorkspaceInfo mWkInfo;
        readonly GuiHelp mGuiHelp;
        readonly GuiHelpEvents mGuiHelpEvents;

        readonly IShowHiddenBranchesButton mShowHiddenBranchesButton;
        readonly IGetQueryText mGetQueryText;
        readonly IGetFilter mGetFilter;
        readonly IShowContentView mShowContentView;

        /// <summary>
        /// Null until InitializeFiltersAndFillView loads it; most filter logic skips its work while
        /// it is null.
        /// </summary>
        WorkspaceUIConfiguration mConfig;

        /// <summary>
        /// Raw results of the last query, either BranchInfo objects or extended entries depending
        /// on how many repositories answered.
        /// </summary>
        List<object> mBranches = new List<object>();
        /// <summary>
        /// Null until a fill runs with a workspace.
        /// </summary>
        List<BranchInfo> mBranchInfos;
        BranchInfo mWorkingBranchInfo;
        RepositorySpec mRepSpec;

        /// <summary>
        /// Null until the first FillItems call.
        /// </summary>
        BranchesTree mTree;
        /// <summary>
        /// Set in FillView and cleared in its completion delegate, to reject overlapping fills.
        /// </summary>
        bool mbIsUpdating = false;

        /// <summary>
        /// Guards mWorkingBranchInfo, which the worker thread writes while callers read it through
        /// the getters.
        /// </summary>
        readonly object mWorkingBranchInfoLock = new object();
    }
}
