/*
 * Lists a branch's changesets and loads the diffs of the one picked. Refresh queries the branch's
 * changesets that have revisions, resolves each distinct owner's user name once, sorts the
 * changesets oldest first and passes them to the panel along with the current selection.
 * GetChangesetDiffsSelectingItem computes the diff data for a changeset on a background waiter and
 * shows it, optionally preselecting an item. mCurrentSelectedCsetInfo prevents reloading the
 * changeset already selected and lets results for a superseded selection be dropped.
 * CleanSelectedChangeset clears it so the same changeset can load again.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common.Threading;
using Codice.Utils;

using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public class ExploreChangesets
    {
        public interface IPanel
        {
            void ShowWaitingAnimation();
            void HideWaitingAnimation();

            void SetChangesetList(
                List<ChangesetInfo> changesets,
                ChangesetInfo csetInfoToSelect,
                Dictionary<SEID, string> resolvedUsers);
        }

        public interface IShowDiffsDataCalculator
        {
            ShowDiffsData For(RepositorySpec repSpec, ChangesetInfo diffedChangeset);
        }

        public ExploreChangesets(
            BranchInfo branchInfo,
            RepositorySpec repSpec,
            IShowDiffs showDiffs)
        {
            mBranchInfo = branchInfo;
            mRepSpec = repSpec;
            mShowDiffs = showDiffs;
        }

        public void Refresh(IPanel panel)
        {
            panel.ShowWaitingAnimation();

            List<ChangesetInfo> result = new List<ChangesetInfo>();
            Dictionary<SEID, string> resolvedUsers = new Dictionary<SEID, string>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Only the first result set is read. Owners are cached in resolvedUsers, so
                    // each distinct owner costs one server call, and changesets with no owner get
                    // no entry.
                    foreach (ChangesetInfo csetInfo in FindChangesetsQuery(
                        mRepSpec, mBranchInfo.BranchName).Result[0])
                    {
                        result.Add(csetInfo);

                        if (csetInfo.Owner != null &&
                           !resolvedUsers.ContainsKey(csetInfo.Owner))
                            resolvedUsers.Add(csetInfo.Owner,
                                Plastic.API.GetUserName(mRepSpec.Server, csetInfo.Owner));
                    }

                    // Sorting happens on the background thread, so the panel receives an already
                    // ordered list.
                    result.Sort(CompareChangesetInfoByDate);
                },
                /*afterOperationDelegate*/ delegate
                {
                    panel.HideWaitingAnimation();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The selection is read at completion time, so the panel gets whichever
                    // changeset is selected at that moment, possibly null.
                    panel.SetChangesetList(result, mCurrentSelectedCsetInfo, resolvedUsers);
                });
        }

        public void GetChangesetDiffs(
            ChangesetInfo selectedCsetInfo,
            IShowDiffsDataCalculator showDiffsDataCalculator,
            CancelToken cancelToken)
        {
            GetChangesetDiffsSelectingItem(selectedCsetInfo, showDiffsDataCalculator, null, cancelToken);
        }

        public void GetChangesetDiffsSelectingItem(
            ChangesetInfo selectedCsetInfo, 
            IShowDiffsDataCalculator showDiffsDataCalculator,
            DiffViewEntryDescriptor selectedItem,
            CancelToken cancelToken)
        {
            // Picking the changeset already selected does nothing. The field is set before the
            // load starts, so a repeated pick during the load is ignored too.
            if (selectedCsetInfo == mCurrentSelectedCsetInfo)
                return;

            mCurrentSelectedCsetInfo = selectedCsetInfo;

            mShowDiffs.ShowWaitingAnimation();

            ShowDiffsData showDiffsData = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    showDiffsData = showDiffsDataCalculator.For(mRepSpec, selectedCsetInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    mShowDiffs.HideWaitingAnimation();

                    // A cancelled load, or one replaced by a later pick, is discarded even if it
                    // succeeded.
                    if (cancelToken.IsCancelled())
                        return;

                    if (selectedCsetInfo != mCurrentSelectedCsetInfo)
                        return;

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Null diff data leaves the current diff view unchanged.
                    if (showDiffsData == null)
                        return;

                    mShowDiffs.For(showDiffsData, selectedItem, true, null);
                });
        }

        public void CleanSelectedChangeset()
        {
            mCurrentSelectedCsetInfo = null;
        }

        /// <summary>
        /// Null changesets sort first. The rest sort by ascending UTC timestamp, so changesets
        /// stamped 10:00 and 09:00 come out with 09:00 first.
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
        /// First tries the query with ignorehidden. If the server rejects it with the exact
        /// not-supported message checked below, the query is retried without that condition, so
        /// hidden changesets may then be listed. Any other CmException propagates.
        /// </summary>
        static QueryResult FindChangesetsQuery(RepositorySpec repSpec, string branchName)
        {
            string queryNoHidden = string.Format(
                "find changeset where branch = '{0}' and onlywithrevisions = 'T'",
                branchName);

            try
            {
                return Plastic.API.FindQuery(
                    repSpec,
                    queryNoHidden + " and ignorehidden = 'T'");
            }
            catch (CmException ex)
            {
                if (!ex.Message.Contains("The condition 104 is not supported yet."))
                    throw;
            }

            return Plastic.API.FindQuery(repSpec, queryNoHidden);
        }

        ChangesetInfo mCurrentSelectedCsetInfo;

        readonly BranchInfo mBranchInfo;
        readonly RepositorySpec mRepSpec;
        readonly IShowDiffs mShowDiffs;
    }
}
