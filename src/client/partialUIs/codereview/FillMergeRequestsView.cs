/*
 * Loads code reviews and merge requests for a workspace by running a query on a background thread,
 * caches the results, and fills a list with the items that pass the workspace's stored filters.
 * FillView runs the query and resolves owner and reviewer names for the filters panel. It also
 * records the current user and working branch, then calls UpdateView. ApplyPresetToCachedData and
 * ReloadFiltersFromDisk filter the cached mReviews again without a new query. They need a prior
 * FillView, because mConfig and mCurrentUser are only set there. FilterObjects checks each item
 * against owner, review status, merge request status, reviewer and reviewer status, and drops the
 * item at the first check that rejects it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.Help;
using PlasticGui.WorkspaceWindow.Configuration;
using PlasticGui.WorkspaceWindow.Filters;

using CodeReviewStatus = PlasticGui.WorkspaceWindow.Configuration.CodeReviewStatus;
using CmCodeReviewStatus = Codice.CM.Common.CodeReviewStatus;

namespace PlasticGui.WorkspaceWindow.QueryViews.MergeRequests
{
    /// <summary>
    /// Implements IGetRepositorySpec by returning the repository of the last query, but only when
    /// that query covered exactly one repository.
    /// </summary>
    public class FillMergeRequestsView : IGetRepositorySpec
    {
        /// <summary>
        /// Receives the filtered items, the items to select (which may be null) and the current
        /// text filter.
        /// </summary>
        public interface IMergeRequestsList
        {
            void Fill(
                IList<object> reviews,
                List<object> reviewsToSelect,
                Filter filter);
        }

        /// <summary>
        /// ShowContentOrEmptyState uses this to switch between the list and an empty-state panel.
        /// </summary>
        public interface IShowContentView
        {
            void ShowContentPanel();
            void ShowEmptyStatePanel(bool areFiltersApplied);
        }

        /// <summary>
        /// True from the start of a FillView load until its after-operation delegate finishes,
        /// whether that load succeeds or fails.
        /// </summary>
        public bool IsUpdating { get { return mbIsUpdating; } }
        /// <summary>
        /// Both values are only assigned by a FillView that completed without an exception.
        /// </summary>
        public bool HasLoadedData
        {
            get { return mConfig != null && mCurrentUser != null; }
        }

        /// <summary>
        /// Holds either ReviewInfo objects or ExtendedRepObjectInfo wrappers around them, depending
        /// on how many repositories the query returned.
        /// </summary>
        List<object> mReviews = new List<object>();
        bool mbIsUpdating = false;
        WorkspaceUIConfiguration mConfig;
        /// <summary>
        /// Null when the last query returned zero repositories or more than one.
        /// </summary>
        RepositorySpec mRepSpec;
        BranchInfo mWorkingBranchInfo;
        ResolvedUser mCurrentUser;

        readonly IGetQueryText mGetQueryText;
        readonly IGetFilter mGetFilter;
        readonly IShowContentView mShowContentView;

        public FillMergeRequestsView(
            IGetQueryText getQueryText,
            IGetFilter getFilter,
            IShowContentView showContentView)
        {
            mGetQueryText = getQueryText;
            mGetFilter = getFilter;
            mShowContentView = showContentView;
        }

        public BranchInfo GetWorkingBranch()
        {
            return mWorkingBranchInfo;
        }

        public void UpdateWorkingBranch(BranchInfo workingBranchInfo)
        {
            mWorkingBranchInfo = workingBranchInfo;
        }

        /// <summary>
        /// Loads the data in two delegates: the first runs on the worker thread and only fills
        /// locals and the cached query data, and the second applies the results to the UI. When a
        /// preset is given, it is applied to the filters once the current user is known.
        /// </summary>
        public void FillView(
            IMergeRequestsList mergeRequestsList,
            WorkspaceInfo wkInfo,
            List<object> codeReviewsToSelect,
            IProgressControls progressControls,
            GuiHelp guiHelp,
            GuiHelpEvents guiHelpEvents,
            ShowHelp.IHelpPanel helpPanel,
            IFiltersPanel filtersPanel,
            IQueryPanel queryPanel,
            MergeRequestsSidebarPreset pendingPreset = MergeRequestsSidebarPreset.None)
        {
            string query = mGetQueryText.Get();

            // This check is skipped on the first load, while mConfig is still null, and whenever a
            // preset is pending. Otherwise it asks the user when a custom query and non-default
            // filters are both set.
            if (pendingPreset == MergeRequestsSidebarPreset.None &&
                mConfig != null &&
                ShouldResetFilters(query, "find reviews", mConfig.CodeReviewsViewFilters))
            {
                // If the user declines, the method returns before mbIsUpdating is set, so nothing
                // is loaded and no progress is shown.
                if (!FilterWarningDialog.UserWantsToResetFilters())
                    return;

                ResetFilters(wkInfo);
            }

            // The reset above runs before this guard, so a call that arrives during a load can
            // still reset and save the filters, even though the call itself is then dropped.
            if (mbIsUpdating)
                return;

            mbIsUpdating = true;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.LoadingCodeReviews));

            // These locals are written by the worker delegate and read by the after-operation
            // delegate.
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            QueryResult queryResult = null;
            List<ResolvedUser> availableUsers = new List<ResolvedUser>();
            List<ResolvedUser> availableReviewers = new List<ResolvedUser>();
            ResolvedUser currentUser = null;
            BranchInfo workingBranchInfo = null;

            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // The configuration is loaded only once and handed to the filters panel. Later
                // loads reuse the same instance, so filter edits made in memory persist between
                // loads.
                if (mConfig == null)
                {
                    mConfig = WorkspaceUIConfiguration.Get(wkInfo);
                    filtersPanel.SetWorkspaceUIConfiguration(mConfig);
                }

                queryResult = Plastic.API.FindQuery(
                    wkInfo,
                    query);

                // With several repositories, each item is wrapped together with its repository;
                // FilterObjects unwraps the wrapper before filtering.
                mReviews = queryResult.RepInfos.Length > 1 ?
                    ViewQueryResult.BuildExtendedRepObjectInfos(queryResult) :
                    ViewQueryResult.BuildRepObjectInfos(queryResult);

                mRepSpec = queryResult.RepInfos.Length == 1 ?
                    queryResult.RepInfos[0].GetRepSpec() : null;

                availableUsers.AddRange(
                    QueryViewsOperations.ResolveUsers(queryResult));

                availableReviewers.AddRange(
                    ResolveReviewers(queryResult));

                // The stored user and reviewer filters are passed along with the users resolved
                // from this result.
                QueryViewsOperations.UpdateFilterUserNames(
                    mConfig,
                    mConfig.CodeReviewsViewFilters.UserFilter,
                    availableUsers);

                QueryViewsOperations.UpdateFilterUserNames(
                    mConfig,
                    mConfig.CodeReviewsViewFilters.ReviewerFilter,
                    availableReviewers);

                // The current user is resolved on the single repository's server. When mRepSpec is
                // null, it is resolved on the server of the workspace's root repository instead.
                currentUser = Plastic.API.GetCurrentUser(
                    mRepSpec?.Server ??
                        Plastic.API.GetRootRepositoryInfo(wkInfo).Server);

                workingBranchInfo = Plastic.API.GetWorkingBranch(wkInfo);
            },
            /*afterOperationDelegate*/ delegate
            {
                try
                {
                    // Returning here skips every state update, but the finally block still hides
                    // the progress and clears mbIsUpdating.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Result holds one entry per repository (ResolveReviewers pairs Result[i] with
                    // RepInfos[i]), so this fires when more than one repository returned results.
                    if (queryResult.Result.Length > 1)
                    {
                        guiHelpEvents.AddGuiEvent(
                            "codereview-no-empty",
                            DateTime.Now);
                    }

                    // The user and branch are committed only after a successful load, which is
                    // what makes HasLoadedData become true.
                    mCurrentUser = currentUser;
                    mWorkingBranchInfo = workingBranchInfo;

                    // The preset is applied before UpdateView, so the first fill already reflects
                    // it. It is skipped when no current user could be resolved.
                    if (pendingPreset != MergeRequestsSidebarPreset.None &&
                        mConfig != null && currentUser != null)
                    {
                        MergeRequestsSidebarPresetOperations.Apply(
                            pendingPreset,
                            mConfig.CodeReviewsViewFilters,
                            currentUser.User);
                    }

                    UpdateView(
                        mergeRequestsList,
                        filtersPanel,
                        codeReviewsToSelect);

                    // No branch list is given to the panel; it gets an empty list and null in that
                    // slot.
                    filtersPanel.SetData(
                        UserFilterModel.ToModel(availableUsers),
                        UserFilterModel.ToModel(currentUser),
                        new List<BranchFilterModel>(),
                        null,
                        UserFilterModel.ToModel(availableReviewers));

                    filtersPanel.LoadConfiguration();

                    // When a date filter is set, the query panel is given the query text built
                    // from it. ShouldResetFilters compares against this same text, so the next
                    // FillView does not prompt.
                    if (mConfig.CodeReviewsViewFilters.DateFilter != null)
                    {
                        queryPanel.LoadQuery(
                            QueryConstants.BuildQueryFromLastActivityFilter(
                                "find reviews",
                                mConfig.CodeReviewsViewFilters.DateFilter));
                    }

                    // The help panel is given the unfiltered count of cached items, not the count
                    // that passed the filters.
                    ShowHelp.ForQueryView(
                        wkInfo,
                        guiHelp,
                        ViewType.MergeRequestsView,
                        mReviews.Count(),
                        mGetFilter.Get().FilterString,
                        query,
                        helpPanel,
                        false);
                }
                finally
                {
                    progressControls.HideProgress();
                    mbIsUpdating = false;
                }
            });
        }

        /// <summary>
        /// Explicit interface implementation, so it is only reachable through IGetRepositorySpec.
        /// </summary>
        RepositorySpec IGetRepositorySpec.Get()
        {
            return mRepSpec;
        }

        /// <summary>
        /// Returns true until data is loaded, so no preset is reported as mismatching before the
        /// first FillView.
        /// </summary>
        public bool CurrentFiltersMatch(MergeRequestsSidebarPreset preset)
        {
            if (mConfig == null || mCurrentUser == null)
                return true;

            return MergeRequestsSidebarPresetOperations.Matches(
                preset,
                mConfig.CodeReviewsViewFilters,
                mCurrentUser.User);
        }

        /// <summary>
        /// Replaces the in-memory filter values with those saved on disk, then filters the cached
        /// items again without a new query.
        /// </summary>
        public void ReloadFiltersFromDisk(
            WorkspaceInfo wkInfo,
            IProgressControls progressControls,
            IMergeRequestsList mergeRequestsList,
            IFiltersPanel filtersPanel,
            System.Action onCompleted = null)
        {
            // With nothing loaded yet there is nothing to refresh, so the callback runs at once.
            if (mConfig == null)
            {
                onCompleted?.Invoke();
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.LoadingCodeReviews));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            WorkspaceUIConfiguration diskConfig = null;

            waiter.Execute(
            /*threadOperationDelegate*/ delegate
            {
                // Loads a separate configuration instance; only its code review filters are used.
                diskConfig = WorkspaceUIConfigurationLoader.Load(
                    Codice.Client.BaseCommands.Config.GlobalConfig.Instance,
                    Codice.Client.Common.CmConnection.Get().GetWorkspaceTreeHandler(),
                    wkInfo);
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

                    // On this early return and on an exception, onCompleted is not invoked.
                    if (diskConfig == null || mConfig == null)
                        return;

                    // The filters panel was given mConfig in FillView, so the disk values are
                    // copied into that same object instead of replacing it.
                    CopyFilters(diskConfig.CodeReviewsViewFilters,
                        mConfig.CodeReviewsViewFilters);

                    filtersPanel.LoadConfiguration();
                    // No selection is passed. Unlike FillView, this method does not set
                    // mbIsUpdating.
                    UpdateView(mergeRequestsList, filtersPanel, null);

                    onCompleted?.Invoke();
                }
                finally
                {
                    progressControls.HideProgress();
                }
            });
        }

        /// <summary>
        /// Applies a sidebar preset to the cached items without querying. It does nothing until a
        /// FillView has loaded the config and the current user.
        /// </summary>
        public void ApplyPresetToCachedData(
            MergeRequestsSidebarPreset preset,
            IMergeRequestsList mergeRequestsList,
            IFiltersPanel filtersPanel)
        {
            if (mConfig == null || mCurrentUser == null)
                return;

            MergeRequestsSidebarPresetOperations.Apply(
                preset,
                mConfig.CodeReviewsViewFilters,
                mCurrentUser.User);

            // The text filter is cleared so that only the preset's filters narrow the list.
            mGetFilter.Clear();

            filtersPanel.LoadConfiguration();
            UpdateView(mergeRequestsList, filtersPanel, null);
        }

        /// <summary>
        /// Filters the cached items synchronously with the current config and refreshes the
        /// reviewer-status control first.
        /// </summary>
        public void UpdateView(
            IMergeRequestsList mergeRequestsList,
            IFiltersPanel filtersPanel,
            List<object> reviewsToSelect = null)
        {
            UpdateReviewersStatusFilterVisibility(filtersPanel);

            // Without a config, every cached item is passed through unfiltered.
            List<object> filteredReviews = FilterObjects(
                mReviews,
                mConfig != null ?
                    mConfig.CodeReviewsViewFilters :
                    null);

            mergeRequestsList.Fill(
                filteredReviews,
                reviewsToSelect,
                mGetFilter.Get());
        }

        public void ShowContentOrEmptyState(IEnumerable<object> items)
        {
            if (items.Count() > 0)
            {
                mShowContentView.ShowContentPanel();
                return;
            }

            // Only the exact default query counts as unfiltered. For example, "find reviews where
            // owner='me'" makes areFiltersApplied true even when every filter is at its default.
            bool isDefaultQuery = mGetQueryText.Get() == "find reviews";
            bool areFiltersApplied = HasFiltersApplied() || !isDefaultQuery;

            mShowContentView.ShowEmptyStatePanel(areFiltersApplied);
        }

        /// <summary>
        /// The text filter is cleared even when no config has been loaded. Otherwise the defaults
        /// are written and saved for the workspace.
        /// </summary>
        public void ResetFilters(WorkspaceInfo wkInfo)
        {
            mGetFilter.Clear();

            if (mConfig == null)
                return;

            ResetToDefaults(mConfig.CodeReviewsViewFilters);

            mConfig.Save(wkInfo);
        }

        /// <summary>
        /// The defaults show all three review statuses, open merge requests and plain reviews, with
        /// no date, owner or reviewer restriction.
        /// </summary>
        public static void ResetToDefaults(CodeReviewFilters filters)
        {
            filters.DateFilter = null;
            filters.UserFilter = null;
            filters.ReviewerFilter = null;
            filters.StatusFilter =
                CodeReviewStatus.UnderReview | CodeReviewStatus.Reviewed | CodeReviewStatus.ReworkRequired;
            filters.ReviewersStatusFilter =
                CodeReviewStatus.UnderReview | CodeReviewStatus.Reviewed | CodeReviewStatus.ReworkRequired;
            filters.MergeRequestStatusFilter =
                MergeRequestStatusFilter.Open | MergeRequestStatusFilter.IncludeReviews;
        }

        /// <summary>
        /// Compares each filter with the values set by ResetToDefaults. Status values are compared
        /// with exact equality, so adding or removing any flag counts as a filter.
        /// </summary>
        bool HasFiltersApplied()
        {
            if (!string.IsNullOrEmpty(mGetFilter.Get().FilterString))
                return true;

            if (mConfig == null)
                return false;

            if (mConfig.CodeReviewsViewFilters.DateFilter != null)
                return true;

            if (mConfig.CodeReviewsViewFilters.UserFilter != null)
                return true;

            if (mConfig.CodeReviewsViewFilters.ReviewerFilter != null)
                return true;

            if (mConfig.CodeReviewsViewFilters.StatusFilter !=
                (CodeReviewStatus.UnderReview | CodeReviewStatus.Reviewed | CodeReviewStatus.ReworkRequired))
                return true;

            if (mConfig.CodeReviewsViewFilters.ReviewersStatusFilter !=
                (CodeReviewStatus.UnderReview | CodeReviewStatus.Reviewed | CodeReviewStatus.ReworkRequired))
                return true;

            if (mConfig.CodeReviewsViewFilters.MergeRequestStatusFilter !=
                (MergeRequestStatusFilter.Open | MergeRequestStatusFilter.IncludeReviews))
                return true;

            return false;
        }

        void UpdateReviewersStatusFilterVisibility(IFiltersPanel filtersPanel)
        {
            // If the config, the filters or the reviewer filter is null, the count is null, and
            // null > 0 is false, so the control stays hidden.
            bool hasReviewersFilter = mConfig?.CodeReviewsViewFilters?.ReviewerFilter?.Seids.Count > 0;

            filtersPanel.SetReviewersStatusFilterVisibility(hasReviewersFilter);
        }

        /// <summary>
        /// Static so it can be used without an instance. A null filter set returns the input list
        /// itself; otherwise a new list is built.
        /// </summary>
        public static List<object> FilterObjects(
            List<object> objects,
            CodeReviewFilters codeReviewFilters)
        {
            if (codeReviewFilters == null)
                return objects;

            List<object> result = new List<object>();

            // A null user filter means no owner restriction. A non-null but empty list rejects
            // every item, because Contains is never true.
            List<SEID> usersSelection = codeReviewFilters.UserFilter?.Seids;
            List<SEID> reviewersSelection = codeReviewFilters.ReviewerFilter?.Seids;
            CodeReviewStatus reviewStatusSelection = codeReviewFilters.StatusFilter;
            CodeReviewStatus reviewersStatusSelection = codeReviewFilters.ReviewersStatusFilter;
            MergeRequestStatusFilter mrStatusFilter = codeReviewFilters.MergeRequestStatusFilter;

            foreach (object item in objects)
            {
                ReviewInfo reviewInfo;

                // Items that are neither ReviewInfo nor the wrapper would throw an
                // InvalidCastException here.
                if (item is ViewQueryResult.ExtendedRepObjectInfo)
                    reviewInfo = (ReviewInfo)((ViewQueryResult.ExtendedRepObjectInfo)item).RepObjectInfo;
                else
                    reviewInfo = (ReviewInfo)item;

                if (usersSelection != null &&
                    !usersSelection.Contains(reviewInfo.Owner))
                    continue;

                // Statuses with no mapping become None, and HasFlag(None) is always true, so such
                // reviews always pass this check.
                if (!reviewStatusSelection.HasFlag(GetCodeReviewStatus(
                    (CmCodeReviewStatus)reviewInfo.StatusId)))
                {
                    continue;
                }

                // The global configuration is read for each item, and the merge request filter is
                // ignored entirely when merge requests are disabled.
                if (PlasticGuiConfig.Get().Configuration.MergeRequestEnabled)
                {
                    // Plain reviews have no merge request status and are kept only when
                    // IncludeReviews is selected.
                    if (reviewInfo.MergeRequestStatus == MergeRequestStatus.None)
                    {
                        if (!mrStatusFilter.HasFlag(
                            MergeRequestStatusFilter.IncludeReviews))
                        {
                            continue;
                        }
                    }
                    else if (!IsMergeRequestStatusInFilter(
                        reviewInfo.MergeRequestStatus, mrStatusFilter))
                    {
                        continue;
                    }
                }

                if (!ContainsReviewers(reviewInfo, reviewersSelection))
                    continue;

                // The reviewer-status check runs only when specific reviewers are selected and the
                // status selection is a real subset, meaning neither none nor all three.
                if (reviewersSelection != null && reviewersSelection.Count > 0 &&
                    IsValidReviewersStatusFilter(reviewersStatusSelection) &&
                    !ReviewersContainsStatus(reviewInfo, reviewersSelection, reviewersStatusSelection))
                {
                    continue;
                }

                result.Add(item);
            }

            return result;
        }

        /// <summary>
        /// Collects reviewer and assignee identities separately for each repository and resolves
        /// them on that repository's server. The HashSet removes duplicates within a repository but
        /// not across repositories.
        /// </summary>
        static IEnumerable<ResolvedUser> ResolveReviewers(QueryResult queryResult)
        {
            List<ResolvedUser> result = new List<ResolvedUser>();

            for (int i = 0; i < queryResult.Result.Length; i++)
            {
                HashSet<SEID> seidUsers = new HashSet<SEID>();

                foreach (ReviewInfo review in queryResult.Result[i])
                {
                    // A null Reviewers list marks a review request, which has a single assignee.
                    // Otherwise the item is a code review with a list of reviewers.
                    if (review.Reviewers == null)
                    {
                        // review requests
                        if (review.Assignee != null && !string.IsNullOrEmpty(review.Assignee.Data))
                            seidUsers.Add(review.Assignee);

                        continue;
                    }

                    // code reviews
                    foreach (CodeReviewerInfo codeReviewerInfo in review.Reviewers)
                    {
                        if (codeReviewerInfo.Reviewer == null || string.IsNullOrEmpty(codeReviewerInfo.Reviewer.Data))
                            continue;

                        seidUsers.Add(codeReviewerInfo.Reviewer);
                    }
                }

                result.AddRange(Plastic.API.GetUserNames(
                    queryResult.RepInfos[i].Server, seidUsers.ToList()));
            }

            return result;
        }

        /// <summary>
        /// Returns false when the filters are at their defaults; HasFlag also accepts statuses with
        /// extra bits set. It also returns false when the query is exactly the text built from the
        /// date filter. For example, the default query with a date filter set returns false, while
        /// a hand-edited query with a user filter returns true.
        /// </summary>
        static bool ShouldResetFilters(
            string currentQuery,
            string defaultQuery,
            CodeReviewFilters currentFilters)
        {
            if (currentFilters.DateFilter == null &&
                currentFilters.UserFilter == null &&
                currentFilters.StatusFilter.HasFlag(
                    CodeReviewStatus.UnderReview | CodeReviewStatus.Reviewed | CodeReviewStatus.ReworkRequired) &&
                currentFilters.ReviewersStatusFilter.HasFlag(
                    CodeReviewStatus.UnderReview | CodeReviewStatus.Reviewed | CodeReviewStatus.ReworkRequired) &&
                currentFilters.MergeRequestStatusFilter ==
                    (MergeRequestStatusFilter.Open | MergeRequestStatusFilter.IncludeReviews))
            {
                return false;
            }

            if (currentQuery == QueryConstants.BuildQueryFromLastActivityFilter(
                defaultQuery, currentFilters.DateFilter))
                return false;

            return true;
        }

        /// <summary>
        /// A null selection means no restriction. An empty selection means "no reviewer": a request
        /// passes only without an assignee, and a code review passes only with no reviewers.
        /// </summary>
        static bool ContainsReviewers(ReviewInfo reviewInfo, List<SEID> reviewers)
        {
            if (reviewers == null)
                return true;

            if (reviewInfo.Reviewers == null)
            {
                // review requests
                if (reviewers.Count == 0)
                    return reviewInfo.Assignee == null;

                // only one assignee per request
                return reviewers.Contains(reviewInfo.Assignee);
            }

            // code reviews

            if (reviewers.Count == 0)
                return reviewInfo.Reviewers.Count == 0;

            // A code review passes if any one of its reviewers is in the selection.
            foreach (CodeReviewerInfo codeReviewerInfo in reviewInfo.Reviewers)
            {
                foreach (SEID reviewer in reviewers)
                {
                    if (codeReviewerInfo.Reviewer != null &&
                        codeReviewerInfo.Reviewer.Equals(reviewer))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unknown merge request statuses are never filtered out.
        /// </summary>
        static bool IsMergeRequestStatusInFilter(
            MergeRequestStatus status,
            MergeRequestStatusFilter filter)
        {
            switch (status)
            {
                case MergeRequestStatus.Draft:
                    return filter.HasFlag(MergeRequestStatusFilter.Draft);
                case MergeRequestStatus.Open:
                    return filter.HasFlag(MergeRequestStatusFilter.Open);
                case MergeRequestStatus.Closed:
                    return filter.HasFlag(MergeRequestStatusFilter.Closed);
                case MergeRequestStatus.Merged:
                    return filter.HasFlag(MergeRequestStatusFilter.Merged);
                default:
                    return true;
            }
        }

        /// <summary>
        /// Maps the stored review status onto the filter flag enum. Anything other than the three
        /// known statuses becomes None.
        /// </summary>
        static CodeReviewStatus GetCodeReviewStatus(CmCodeReviewStatus status)
        {
            switch (status)
            {
                case CmCodeReviewStatus.UnderReview:
                    return CodeReviewStatus.UnderReview;
                case CmCodeReviewStatus.Reviewed:
                    return CodeReviewStatus.Reviewed;
                case CmCodeReviewStatus.ReworkRequired:
                    return CodeReviewStatus.ReworkRequired;
                default:
                    return CodeReviewStatus.None;
            }
        }

        /// <summary>
        /// Both None and all three statuses mean the same thing, that the status does not restrict
        /// the list, so both return false.
        /// </summary>
        static bool IsValidReviewersStatusFilter(
            CodeReviewStatus reviewersStatusSelection)
        {
            const CodeReviewStatus ALL_STATUSES = CodeReviewStatus.UnderReview
                | CodeReviewStatus.Reviewed | CodeReviewStatus.ReworkRequired;

            if (reviewersStatusSelection == CodeReviewStatus.None)
                return false;

            if (reviewersStatusSelection.HasFlag(ALL_STATUSES))
                return false;

            return true;
        }

        /// <summary>
        /// Only reviewers in the selection are checked. A review request has no reviewer statuses,
        /// so it never passes once this check applies.
        /// </summary>
        static bool ReviewersContainsStatus(
            ReviewInfo reviewInfo,
            List<SEID> reviewersSelection,
            CodeReviewStatus reviewersStatusSelection)
        {
            if (reviewInfo.Reviewers == null)
                return false;

            foreach (CodeReviewerInfo codeReviewerInfo in reviewInfo.Reviewers)
            {
                if (reviewersSelection != null &&
                    !reviewersSelection.Contains(codeReviewerInfo.Reviewer))
                {
                    continue;
                }

                if (reviewersStatusSelection.HasFlag(GetCodeReviewStatus(
                    codeReviewerInfo.Status)))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Copies all six filter values, including the date filter that FillView uses to rebuild
        /// the query text.
        /// </summary>
        static void CopyFilters(CodeReviewFilters from, CodeReviewFilters to)
        {
            to.MergeRequestStatusFilter = from.MergeRequestStatusFilter;
            to.StatusFilter = from.StatusFilter;
            to.UserFilter = from.UserFilter;
            to.ReviewerFilter = from.ReviewerFilter;
            to.ReviewersStatusFilter = from.ReviewersStatusFilter;
            to.DateFilter = from.DateFilter;
        }
    }
}
