/*
 * Keeps the current diff data for one branch and displays it through IShowDiffs. Refresh
 * recalculates that data on a background waiter while a waiting animation shows, then stores the
 * result and displays it if asked to. ShowLoadedDiffs shows the cached data, or runs a refresh
 * first when no diffs have been loaded yet. The initial data must have Metadata whose RepObject is
 * a BranchInfo, because every refresh casts it.
 */
using Codice.CM.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common.Mount;

namespace PlasticGui.WorkspaceWindow.CodeReview.ReviewChanges.Type
{
    public class ExploreEntireBranch
    {
        readonly RepositorySpec mRepSpec;
        readonly IShowDiffs mShowDiffs;
        readonly IShowDiffsDataCalculator mShowDiffsDataCalculator;

        /// <summary>
        /// Replaced only when a calculation finishes without error and returns non-null data, so a
        /// failure keeps the previous data.
        /// </summary>
        ShowDiffsData mShowDiffsData;

        public ExploreEntireBranch(
            RepositorySpec repSpec,
            ShowDiffsData initialShowDiffsData,
            IShowDiffs showDiffs,
            IShowDiffsDataCalculator showDiffsDataCalculator)
        {
            mRepSpec = repSpec;
            mShowDiffsData = initialShowDiffsData;
            mShowDiffs = showDiffs;
            mShowDiffsDataCalculator = showDiffsDataCalculator;
        }

        public void Refresh(
            PlasticGui.Diff.DiffViewEntryDescriptor selectedItem,
            bool showDiffs,
            System.Action beforeCalculateBranchDiffs,
            System.Action afterCalculateBranchDiffs)
        {
            // The public overload always requests item selection and passes no after-update
            // callback.
            Refresh(
                selectedItem,
                showDiffs,
                true,
                beforeCalculateBranchDiffs,
                afterCalculateBranchDiffs,
                null);
        }

        void Refresh(
            PlasticGui.Diff.DiffViewEntryDescriptor selectedItem,
            bool showDiffs,
            bool selectItem,
            System.Action beforeCalculateBranchDiffs,
            System.Action afterCalculateBranchDiffs,
            System.Action afterUpdateDiffs)
        {
            mShowDiffs.ShowWaitingAnimation();

            beforeCalculateBranchDiffs?.Invoke();

            ShowDiffsData showDiffsData = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            // The first delegate runs the calculation in the background. The second delegate hides
            // the animation and calls afterCalculateBranchDiffs before checking for errors, so the
            // caller's callback runs even on failure or a null result.
            waiter.Execute(
                delegate { showDiffsData = mShowDiffsDataCalculator.For(
                    mRepSpec, (BranchInfo)mShowDiffsData.Metadata.RepObject); },
                delegate
                {
                    mShowDiffs.HideWaitingAnimation();

                    afterCalculateBranchDiffs?.Invoke();

                    if (waiter.Exception != null)
                    {
                        // On error the exception is shown, the previous data is kept and nothing
                        // is displayed.
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A null result, for example when the branch is not found or no diffs come
                    // back, leaves everything unchanged.
                    if (showDiffsData == null)
                        return;

                    mShowDiffsData = showDiffsData;

                    if (showDiffs)
                        ShowLoadedDiffsWithSelection(
                            selectedItem, selectItem, afterUpdateDiffs);
                });
        }

        public void ShowLoadedDiffs(bool selectItem, System.Action afterUpdateDiffs)
        {
            // Null Diffs means nothing has been loaded yet. In that case a refresh with display
            // enabled runs first, and afterUpdateDiffs is passed on to the eventual display.
            if (mShowDiffsData.Diffs == null)
            {
                Refresh(null, true, selectItem, null, null, afterUpdateDiffs);
                return;
            }

            ShowLoadedDiffsWithSelection(null, selectItem, afterUpdateDiffs);
        }

        void ShowLoadedDiffsWithSelection(
            PlasticGui.Diff.DiffViewEntryDescriptor selectedItem, 
            bool selectItem, 
            System.Action afterUpdateDiffs = null)
        {
            mShowDiffs.For(
                mShowDiffsData,
                selectedItem, 
                selectItem,
                afterUpdateDiffs);
        }

        /// <summary>
        /// Produces the diff data for a branch. A null return means there is nothing to show.
        /// </summary>
        public interface IShowDiffsDataCalculator
        {
            ShowDiffsData For(RepositorySpec repSpec, BranchInfo diffedBranch);
        }
    }
}
