/*
 * Drives a panel listing a branch's changesets and a diffs panel for the chosen one. SetBranchInfo
 * must run before LoadChangesets, otherwise the worker returns without querying and the panel
 * shows its empty state. LoadChangesets queries the branch's changesets in the background,
 * resolves each owner's name once and sorts by date. It then shows the list, and ApplyFilter
 * narrows that cached list by comment. LoadChangesetDiffsSelectingItem computes diff data for a
 * changeset and displays it only if that changeset is still the current selection when the work
 * finishes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.Utils;
using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.Diff.Type
{
    public class ExploreChangesets
    {
        public interface IChangesetsPanel
        {
            void ShowContentPanel();
            void ShowEmptyStatePanel(string explanationText);
            void ShowWaitingAnimation();
            void HideWaitingAnimation();
            void SetChangesetList(
                List<ChangesetInfo> changesets,
                ChangesetInfo csetInfoToSelect,
                Dictionary<SEID, string> resolvedUsers);
            string GetFilterText();
        }

        /// <summary>
        /// Produces the diff data for one changeset. It may return null, which
        /// LoadChangesetDiffsSelectingItem treats as nothing to show.
        /// </summary>
        public interface IShowDiffsDataCalculator
        {
            ShowDiffsData For(RepositorySpec repSpec, ChangesetInfo diffedChangeset);
        }

        public ExploreChangesets(
            IShowDiffs diffsPanel,
            IChangesetsPanel changesetsPanel)
        {
            mDiffsPanel = diffsPanel;
            mChangesetsPanel = changesetsPanel;
        }

        public void SetBranchInfo(
            BranchInfo branchInfo,
            RepositorySpec repSpec)
        {
            mBranchInfo = branchInfo;
            mRepSpec = repSpec;
        }

        /// <summary>
        /// A non-empty filter is reapplied once the list has loaded.
        /// </summary>
        public void LoadChangesets(string filter)
        {
            mChangesetsPanel.ShowWaitingAnimation();

            // Fresh collections replace the previous results before the worker starts filling
            // them.
            mChangesets = new List<ChangesetInfo>();
            mResolvedUsers = new Dictionary<SEID, string>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // With no branch or repository the list stays empty, and the panel then shows
                    // the no-changesets message.
                    if (mBranchInfo == null) return;
                    if (mRepSpec == null) return;

                    QueryResult result = FindChangesetsQuery(mRepSpec, mBranchInfo.BranchName);

                    // The first result column is enumerated as changesets.
                    foreach (ChangesetInfo csetInfo in (IEnumerable)result.Result[0])
                    {
                        mChangesets.Add(csetInfo);

                        // Null owners are not looked up, and each owner is resolved once. For
                        // example, ten changesets by two owners cost two name lookups.
                        if (csetInfo.Owner == null || mResolvedUsers.ContainsKey(csetInfo.Owner))
                            continue;

                        mResolvedUsers.Add(csetInfo.Owner, Plastic.API.GetUserName(mRepSpec.Server, csetInfo.Owner));
                    }

                    // Ascending by UTC timestamp, so the oldest changeset comes first.
                    mChangesets.Sort(CompareChangesetInfoByDate);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mChangesetsPanel.HideWaitingAnimation();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Passes false, so an empty result shows the no-changesets-created message
                    // rather than the filter message.
                    ShowContentOrEmptyState(
                        mChangesets,
                        false);

                    // The current selection is passed along with the list and resolved names.
                    mChangesetsPanel.SetChangesetList(
                        mChangesets,
                        mCurrentSelectedCsetInfo,
                        mResolvedUsers);

                    if (!string.IsNullOrEmpty(filter))
                        ApplyFilter(filter);
                });
        }

        public void ApplyFilter(string filter)
        {
            // Matches the filter text against each changeset's comment under a single comment
            // column, using the cached unfiltered list.
            List<ChangesetInfo> filteredChangesets = (new TableFilter<ChangesetInfo>(
                new List<string>
                {
                    PlasticLocalization.GetString(PlasticLocalization.Name.CommentColumn)
                },
                (columnName, changeset) => changeset.Comment))
                .Filter(filter, mChangesets)
                .ToList();

            mChangesetsPanel.SetChangesetList(
                filteredChangesets,
                mCurrentSelectedCsetInfo,
                mResolvedUsers);

            ShowContentOrEmptyState(filteredChangesets);
        }

        /// <summary>
        /// Uses whether the panel's filter box has text to choose the empty-state message.
        /// </summary>
        public void ShowContentOrEmptyState(IEnumerable<ChangesetInfo> changesets)
        {
            ShowContentOrEmptyState(
                changesets,
                !string.IsNullOrEmpty(mChangesetsPanel.GetFilterText()));
        }

        void ShowContentOrEmptyState(
            IEnumerable<object> items,
            bool hasFilterApplied)
        {
            // With any item the content panel is shown. Otherwise the message depends on whether a
            // filter is applied.
            if (items.Count() > 0)
            {
                mChangesetsPanel.ShowContentPanel();
                return;
            }

            mChangesetsPanel.ShowEmptyStatePanel(
                hasFilterApplied ?
                PlasticLocalization.GetString(PlasticLocalization.Name.NoChangesetsMatchingFilters) :
                PlasticLocalization.GetString(PlasticLocalization.Name.NoChangesetsCreatedYet));
        }

        public void LoadChangesetDiffs(
            ChangesetInfo selectedCsetInfo,
            IShowDiffsDataCalculator showDiffsDataCalculator,
            CancelToken cancelToken)
        {
            LoadChangesetDiffsSelectingItem(
                selectedCsetInfo,
                showDiffsDataCalculator,
                null,
                cancelToken);
        }

        public void LoadChangesetDiffsSelectingItem(
            ChangesetInfo selectedCsetInfo,
            IShowDiffsDataCalculator showDiffsDataCalculator,
            DiffViewEntryDescriptor selectedItem,
            CancelToken cancelToken)
        {
            // Requesting the changeset that is already selected does nothing.
            // CleanSelectedChangeset clears the selection so the next request reloads.
            if (selectedCsetInfo == mCurrentSelectedCsetInfo)
                return;

            // Recorded before the work starts so that a later request can supersede this one.
            mCurrentSelectedCsetInfo = selectedCsetInfo;

            mDiffsPanel.ShowWaitingAnimation();

            ShowDiffsData showDiffsData = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    showDiffsData = showDiffsDataCalculator.For(mRepSpec, selectedCsetInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mDiffsPanel.HideWaitingAnimation();

                    // The waiting animation is hidden first. Results are then dropped if the token
                    // was cancelled or another changeset was selected meanwhile, so stale diffs
                    // never overwrite newer ones.
                    if (cancelToken.IsCancelled())
                        return;

                    if (selectedCsetInfo != mCurrentSelectedCsetInfo)
                        return;

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A null result from the calculator leaves the diffs panel as it is.
                    if (showDiffsData == null)
                        return;

                    mDiffsPanel.For(showDiffsData, selectedItem, true, null);
                });
        }

        public void CleanSelectedChangeset()
        {
            mCurrentSelectedCsetInfo = null;
        }

        /// <summary>
        /// Adds the ignorehidden condition to the base query.
        /// </summary>
        public static string GetBaseQueryAndIgnoreHidden(string branchName)
        {
            return GetBaseQuery(branchName) + " and ignorehidden = 'T'";
        }

        /// <summary>
        /// The branch name is placed verbatim between single quotes.
        /// </summary>
        static string GetBaseQuery(string branchName)
        {
            return string.Format(
                "find changeset where branch = '{0}' and onlywithrevisions = 'T'",
                 branchName);
        }

        /// <summary>
        /// Nulls sort before any changeset.
        /// </summary>
        static int CompareChangesetInfoByDate(ChangesetInfo x, ChangesetInfo y)
        {
            if (x == null && y == null)
                return 0;

            if (x == null)
                return -1;

            if (y == null)
                return 1;

            return x.UtcTimeStamp.CompareTo(y.UtcTimeStamp);
        }

        /// <summary>
        /// Only a CmException whose message contains that exact text triggers a retry with the base
        /// query, which has no ignorehidden condition. Any other exception propagates to the
        /// waiter.
        /// </summary>
        static QueryResult FindChangesetsQuery(RepositorySpec repSpec, string branchName)
        {
            QueryResult result;
            try
            {
                result = Plastic.API.FindQuery(
                    repSpec,
                    ExploreChangesets.GetBaseQueryAndIgnoreHidden(branchName));
            }
            catch (CmException ex)
            {
                if (!ex.Message.Contains("The condition 104 is not supported yet."))
                    throw;

                result = Plastic.API.FindQuery(
                    repSpec,
                    ExploreChangesets.GetBaseQuery(branchName));
            }

            return result;
        }

        /// <summary>
        /// The changeset whose diffs were last requested; null when none is selected.
        /// </summary>
        ChangesetInfo mCurrentSelectedCsetInfo;
        List<ChangesetInfo> mChangesets;
        /// <summary>
        /// Owner name by owner id, filled during LoadChangesets.
        /// </summary>
        Dictionary<SEID, string> mResolvedUsers;
        BranchInfo mBranchInfo;
        RepositorySpec mRepSpec;

        readonly IShowDiffs mDiffsPanel;
        readonly IChangesetsPanel mChangesetsPanel;
    }
}
