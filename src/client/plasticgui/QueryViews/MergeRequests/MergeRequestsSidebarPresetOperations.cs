/*
 * Computes and applies the two merge request sidebar presets, "needs my review" and "opened by
 * me". RefreshCounts runs both counts in the background and pushes them to an IUpdatePresetCounts
 * receiver only on success. Count narrows results twice: first with a server query from
 * BuildServerQuery, then locally with the same filters that Apply writes into a CodeReviewFilters.
 * Matches is the inverse check of Apply and tells whether a filter set is exactly what a preset
 * would produce, so each Apply* method and its Matches* partner must change together.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands.LayoutFilters;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Configuration;

using CodeReviewStatus = PlasticGui.WorkspaceWindow.Configuration.CodeReviewStatus;

namespace PlasticGui.WorkspaceWindow.QueryViews.MergeRequests
{
    public static class MergeRequestsSidebarPresetOperations
    {
        /// <summary>
        /// Receives the computed counts. Both methods are called one after the other from the
        /// completion delegate of RefreshCounts, and neither is called when the work fails.
        /// </summary>
        public interface IUpdatePresetCounts
        {
            void UpdateNeedsMyReviewCount(int count);
            void UpdateOpenedByMeCount(int count);
        }

        public static void RefreshCounts(
            WorkspaceInfo wkInfo,
            IUpdatePresetCounts updatePresetCounts)
        {
            // When merge requests are disabled the method returns at once, so the receiver keeps
            // whatever counts it already had.
            if (!PlasticGuiConfig.Get().Configuration.MergeRequestEnabled)
                return;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            // Written by the background delegate and read only by the completion delegate. They
            // stay 0 if the work throws, but in that case the receiver is not updated at all.
            int needsMyReviewCount = 0;
            int openedByMeCount = 0;

            waiter.Execute(
                delegate
                {
                    // The current user is resolved against the server of the workspace's root
                    // repository, and its SEID drives the local owner and reviewer filters in both
                    // counts.
                    ResolvedUser user = Plastic.API.GetCurrentUser(
                        Plastic.API.GetRootRepositoryInfo(wkInfo).Server);

                    needsMyReviewCount = Count(
                        wkInfo, MergeRequestsSidebarPreset.NeedsMyReview, user.User);
                    openedByMeCount = Count(
                        wkInfo, MergeRequestsSidebarPreset.OpenedByMe, user.User);
                },
                delegate
                {
                    // A failure in either query or in the user lookup shows the exception and
                    // skips both updates, so the receiver never gets one fresh count paired with
                    // one stale count.
                    if (waiter.Exception != null)
                    {
                        Codice.Client.Common.Threading.ExceptionsHandler.DisplayException(
                            waiter.Exception);
                        return;
                    }

                    updatePresetCounts.UpdateNeedsMyReviewCount(needsMyReviewCount);
                    updatePresetCounts.UpdateOpenedByMeCount(openedByMeCount);
                });
        }

        /// <summary>
        /// Overwrites the filter fields owned by the preset in the given filters instance. A preset
        /// with no case here leaves filters untouched.
        /// </summary>
        public static void Apply(
            MergeRequestsSidebarPreset preset,
            CodeReviewFilters filters,
            SEID currentUserSeid)
        {
            switch (preset)
            {
                case MergeRequestsSidebarPreset.NeedsMyReview:
                    ApplyNeedsMyReview(filters, currentUserSeid);
                    break;
                case MergeRequestsSidebarPreset.OpenedByMe:
                    ApplyOpenedByMe(filters, currentUserSeid);
                    break;
            }
        }

        /// <summary>
        /// Any preset without a case here counts as matching, so this check only constrains the two
        /// known presets.
        /// </summary>
        public static bool Matches(
            MergeRequestsSidebarPreset preset,
            CodeReviewFilters filters,
            SEID currentUserSeid)
        {
            switch (preset)
            {
                case MergeRequestsSidebarPreset.NeedsMyReview:
                    return MatchesNeedsMyReview(filters, currentUserSeid);
                case MergeRequestsSidebarPreset.OpenedByMe:
                    return MatchesOpenedByMe(filters, currentUserSeid);
            }

            return true;
        }

        /// <summary>
        /// Runs the server query and the local filtering on the calling thread; RefreshCounts calls
        /// it from inside its background delegate.
        /// </summary>
        public static int Count(
            WorkspaceInfo wkInfo,
            MergeRequestsSidebarPreset preset,
            SEID currentUserSeid)
        {
            string query = BuildServerQuery(preset);

            QueryResult queryResult = Plastic.API.FindQuery(wkInfo, query);

            // When the result spans more than one repository, the extended object form is built
            // instead of the plain one.
            List<object> objects = queryResult.RepInfos.Length > 1 ?
                ViewQueryResult.BuildExtendedRepObjectInfos(queryResult) :
                ViewQueryResult.BuildRepObjectInfos(queryResult);

            // A fresh filters object is used so the count reflects only the preset, not whatever
            // the user has set in the view.
            CodeReviewFilters filters = new CodeReviewFilters();
            Apply(preset, filters, currentUserSeid);

            // The local pass adds the SEID-based owner or reviewer criteria and the reviewer
            // status on top of the coarser server query.
            return FillMergeRequestsView.FilterObjects(objects, filters).Count;
        }

        /// <summary>
        /// Clears the date and owner filters, limits reviewers to exactly the current user, and
        /// requires reviewer status UnderReview and open merge requests. MatchesNeedsMyReview
        /// checks these same six values.
        /// </summary>
        static void ApplyNeedsMyReview(CodeReviewFilters filters, SEID currentUserSeid)
        {
            filters.DateFilter = null;
            filters.UserFilter = null;

            filters.StatusFilter = ALL_STATUSES;
            filters.ReviewerFilter = new UserFilter(
                new List<SEID> { currentUserSeid },
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.FilterByMeButton));
            filters.ReviewersStatusFilter = CodeReviewStatus.UnderReview;
            filters.MergeRequestStatusFilter = OPEN_MR_STATUSES;
        }

        /// <summary>
        /// Mirrors ApplyNeedsMyReview with owner and reviewer swapped: the owner is the current
        /// user, the reviewer filter is cleared, and every reviewer status is accepted.
        /// </summary>
        static void ApplyOpenedByMe(CodeReviewFilters filters, SEID currentUserSeid)
        {
            filters.DateFilter = null;
            filters.UserFilter = new UserFilter(
                new List<SEID> { currentUserSeid },
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.FilterByMeButton));
            filters.StatusFilter = ALL_STATUSES;
            filters.ReviewerFilter = null;
            filters.ReviewersStatusFilter = ALL_STATUSES;
            filters.MergeRequestStatusFilter = OPEN_MR_STATUSES;
        }

        static bool MatchesNeedsMyReview(CodeReviewFilters filters, SEID currentUserSeid)
        {
            // Equality on the flags values is exact, so a status filter holding only UnderReview
            // and Reviewed does not equal ALL_STATUSES and the preset does not match.
            return filters.MergeRequestStatusFilter == OPEN_MR_STATUSES
                && filters.StatusFilter == ALL_STATUSES
                && filters.UserFilter == null
                && IsSingleUserFilter(filters.ReviewerFilter, currentUserSeid)
                && filters.ReviewersStatusFilter == CodeReviewStatus.UnderReview
                && filters.DateFilter == null;
        }

        static bool MatchesOpenedByMe(CodeReviewFilters filters, SEID currentUserSeid)
        {
            return filters.MergeRequestStatusFilter == OPEN_MR_STATUSES
                && filters.StatusFilter == ALL_STATUSES
                && IsSingleUserFilter(filters.UserFilter, currentUserSeid)
                && filters.ReviewerFilter == null
                && filters.ReviewersStatusFilter == ALL_STATUSES
                && filters.DateFilter == null;
        }

        /// <summary>
        /// True only for a non-null filter holding exactly one SEID equal to seid. For example, a
        /// filter of [current user, another user] returns false because its count is 2.
        /// </summary>
        static bool IsSingleUserFilter(UserFilter filter, SEID seid)
        {
            if (filter == null)
                return false;

            if (filter.Seids.Count != 1)
                return false;

            return filter.Seids[0].Equals(seid);
        }

        static string BuildServerQuery(MergeRequestsSidebarPreset preset)
        {
            switch (preset)
            {
                case MergeRequestsSidebarPreset.NeedsMyReview:
                    return NEEDS_MY_REVIEW_QUERY;
                case MergeRequestsSidebarPreset.OpenedByMe:
                    return OPENED_BY_ME_QUERY;
            }

            // Any other preset falls back to an unfiltered reviews query.
            return "find reviews";
        }

        /// <summary>
        /// Combined flags that both presets accept for the overall review status; OpenedByMe also
        /// uses them for reviewer status.
        /// </summary>
        const CodeReviewStatus ALL_STATUSES =
            CodeReviewStatus.UnderReview
            | CodeReviewStatus.Reviewed
            | CodeReviewStatus.ReworkRequired;

        const MergeRequestStatusFilter OPEN_MR_STATUSES =
            MergeRequestStatusFilter.Open;

        /// <summary>
        /// Appended to both server queries so they share the same merge request status condition.
        /// </summary>
        const string OPEN_MR_STATUS_CLAUSE =
            "mergerequeststatus = 3";

        const string NEEDS_MY_REVIEW_QUERY =
            "find reviews where reviewer = 'me' and " + OPEN_MR_STATUS_CLAUSE;

        const string OPENED_BY_ME_QUERY =
            "find reviews where owner = 'me' and " + OPEN_MR_STATUS_CLAUSE;
    }
}
