/*
 * Loads and shows the diffs of a whole branch for code review. ExploreEntireBranch keeps the
 * current ShowDiffsData and, on refresh, asks an IShowDiffsDataCalculator for new data through a
 * thread waiter, then hands it to IShowDiffs. The branch to diff is read from the current data's
 * metadata, so every refresh re-diffs the same branch. ShowBranchDiffsDataCalculator re-reads that
 * branch, collects its diffs and builds the metadata. Its Windows variant also attaches an
 * annotate loader and code review entries, while the Unix variant leaves those out.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using PlasticGui.Diff;
using PlasticGui.Diff.Annotate;
using PlasticGui.WorkspaceWindow.Diff.Type;
using PlasticGui.WorkspaceWindow.Diff;

using Plastic = PlasticGui.Plastic;

namespace PlasticGui.WorkspaceWindow.MergeRequest.ReviewChanges.Type
{
    public class ShowBranchDiffsDataCalculator :
            ExploreEntireBranch.IShowDiffsDataCalculator
    {
        /// <summary>
        /// Keeps the workspace, resolver and text settings and sets needsExtraInfo, so For also
        /// fills WindowsParameters.
        /// </summary>
        public static ShowBranchDiffsDataCalculator BuildForWindows(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            IGetDifferences getBranchDiffs)
        {
            return new ShowBranchDiffsDataCalculator(
                wkInfo,
                branchResolver,
                comparisonMethod,
                textEncoding,
                true,
                getBranchDiffs);
        }

        /// <summary>
        /// Passes null for every setting and false for extra info, so For returns only diffs, a
        /// resolver built from them, and metadata.
        /// </summary>
        public static ShowBranchDiffsDataCalculator BuildForUnix(
            IGetDifferences getBranchDiffs)
        {
            return new ShowBranchDiffsDataCalculator(
                null,
                null,
                null,
                null,
                false,
                getBranchDiffs);
        }

        /// <summary>
        /// The branch object itself goes into RepObject, which is where ExploreEntireBranch reads
        /// the branch back from on the next refresh.
        /// </summary>
        public static DiffViewObjectMetadata BuildMetadata(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            string userName)
        {
            return new DiffViewObjectMetadata
            {
                RepSpec = repSpec,
                RepObject = branchInfo,
                UserName = userName,
                ObjectName = branchInfo.BranchName,
                ObjectGuid = branchInfo.GUID.ToString(),
                Comment = branchInfo.Comment,
                TimeStamp = branchInfo.LocalTimeStamp
            };
        }

        ShowDiffsData ExploreEntireBranch.IShowDiffsDataCalculator.For(
            RepositorySpec repSpec,
            BranchInfo diffedBranch)
        {
            // Looks the branch up again, by GUID or by name when its GUID is Guid.Empty, and
            // replaces the caller's object with the one the API returns.
            diffedBranch = diffedBranch.GUID != Guid.Empty ?
                Plastic.API.GetBranchInfo(repSpec, diffedBranch.GUID) :
                Plastic.API.GetBranchInfo(repSpec, diffedBranch.BranchName);

            // A branch the API can't find yields null, and the caller then keeps its previous
            // data.
            if (diffedBranch == null)
                return null;

            // Sets the GUID from the object id, so the metadata's ObjectGuid comes from this call.
            diffedBranch.GUID = Plastic.API.GetObjectGuid(
                repSpec, diffedBranch.Id);

            // The same differences getter serves every call, so it is reset before each branch is
            // calculated.
            mGetBranchDiffs.Clear();

            List<Codice.Client.Commands.ClientDiff> diffs =
                mGetBranchDiffs.ForBranch(repSpec, diffedBranch);

            if (diffs == null)
                return null;

            string diffedBranchOwner = Plastic.API.GetUserName(
                repSpec.Server, diffedBranch.Owner);

            ShowDiffsData showBranchDiffsData = new ShowDiffsData
            {
                Diffs = diffs,
                BranchResolver = mBrResolver ?? BuildBranchResolver.ForDiffs(diffs),
                Metadata = BuildMetadata(
                repSpec,
                diffedBranch,
                diffedBranchOwner)
            };

            // Without extra info, WindowsParameters stays unset.
            if (!mbNeedsExtraInfo)
                return showBranchDiffsData;

            // The annotate loader works on a root mount point of the repository that is not
            // loaded, and the code review entries are computed from the workspace, the diffs and
            // the stored resolver.
            showBranchDiffsData.WindowsParameters = new ShowDiffsData.WindowsParametersInfo
            {
                AnnotateLoader = new DiffBranchAnnotateLoader(
                    MountPoint.BuildNotLoadedRootMountPoint(repSpec),
                    diffedBranch.Id,
                    mComparisonMethod,
                    mTextEncoding),
                DifferencesSet =
                    RevisionInfoCodeReviewAdapter.CalculateCodeReviewEntries(
                        mWkInfo, diffs, mBrResolver, false)
            };

            return showBranchDiffsData;
        }

        ShowBranchDiffsDataCalculator(
            WorkspaceInfo wkInfo,
            BranchResolver branchResolver,
            string comparisonMethod,
            string textEncoding,
            bool needsExtraInfo,
            IGetDifferences getBranchDiffs)
        {
            mWkInfo = wkInfo;
            mBrResolver = branchResolver;
            mComparisonMethod = comparisonMethod;
            mTextEncoding = textEncoding;
            mbNeedsExtraInfo = needsExtraInfo;
            mGetBranchDiffs = getBranchDiffs;
        }

        readonly WorkspaceInfo mWkInfo;
        readonly BranchResolver mBrResolver;
        readonly string mComparisonMethod;
        readonly string mTextEncoding;
        readonly bool mbNeedsExtraInfo;
        readonly IGetDifferences mGetBranchDiffs;
    }

    public class ExploreEntireBranch
    {
        public interface IShowDiffsDataCalculator
        {
            ShowDiffsData For(
                RepositorySpec repSpec,
                BranchInfo diffedBranch);
        }

        /// <summary>
        /// initialShowDiffsData must carry a BranchInfo as Metadata.RepObject, since every refresh
        /// casts it to find the branch.
        /// </summary>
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

        /// <summary>
        /// Public refresh that always selects the item and has no callback after the diffs update.
        /// </summary>
        public void Refresh(
            DiffViewEntryDescriptor selectedItem,
            bool showDiffs,
            Action beforeCalculateBranchDiffs,
            Action afterCalculateBranchDiffs)
        {
            Refresh(
                selectedItem,
                showDiffs,
                true,
                beforeCalculateBranchDiffs,
                afterCalculateBranchDiffs,
                null);
        }

        void Refresh(
            DiffViewEntryDescriptor selectedItem,
            bool showDiffs,
            bool selectItem,
            Action beforeCalculateBranchDiffs,
            Action afterCalculateBranchDiffs,
            Action afterUpdateDiffs)
        {
            // The waiting animation starts before the caller's callback and is hidden again in the
            // completion delegate.
            mShowDiffs.ShowWaitingAnimation();

            beforeCalculateBranchDiffs?.Invoke();

            // Captured by both delegates so the result of the calculation reaches the completion
            // handler.
            ShowDiffsData loadedShowDiffsData = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Recalculates the branch held in the current metadata; after a successful
                    // refresh this is the branch object the calculator returned.
                    loadedShowDiffsData = mShowDiffsDataCalculator.For(
                        mRepSpec, (BranchInfo)mShowDiffsData.Metadata.RepObject);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // The animation is hidden and afterCalculateBranchDiffs runs before the error
                    // and null checks, so both happen even when nothing new is shown.
                    mShowDiffs.HideWaitingAnimation();

                    afterCalculateBranchDiffs?.Invoke();

                    // On an exception the error is displayed and the old data is kept.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A null result (branch not found or no diffs) keeps the previous data and
                    // shows nothing.
                    if (loadedShowDiffsData == null)
                        return;

                    // The stored data is replaced only after a successful calculation.
                    mShowDiffsData = loadedShowDiffsData;

                    // With showDiffs false the new data is only cached; a later ShowLoadedDiffs
                    // shows it without loading again.
                    if (showDiffs)
                        ShowLoadedDiffsWithSelection(
                            selectedItem, selectItem, afterUpdateDiffs);
                });
        }

        /// <summary>
        /// When no diffs are loaded yet, it loads them first through the private Refresh with
        /// showDiffs true and no before or after callbacks, passing afterUpdateDiffs on; otherwise
        /// it shows the cached data at once. Both paths pass no selected item.
        /// </summary>
        public void ShowLoadedDiffs(bool selectItem, Action afterUpdateDiffs)
        {
            if (mShowDiffsData.Diffs == null)
                Refresh(
                    null,
                    true,
                    selectItem,
                    null,
                    null,
                    afterUpdateDiffs);
            else
                ShowLoadedDiffsWithSelection(null, selectItem, afterUpdateDiffs);
        }

        void ShowLoadedDiffsWithSelection(
            DiffViewEntryDescriptor selectedItem,
            bool selectItem,
            Action afterUpdateDiffs = null)
        {
            // selectedItem and selectItem go straight to IShowDiffs, which decides how to select.
            mShowDiffs.For(
                mShowDiffsData,
                selectedItem,
                selectItem,
                afterUpdateDiffs);
        }

        readonly RepositorySpec mRepSpec;
        readonly IShowDiffs mShowDiffs;
        readonly IShowDiffsDataCalculator mShowDiffsDataCalculator;

        ShowDiffsData mShowDiffsData;
    }
}
