/*
 * Applies a shelveset's changes to the workspace from a merge result that was computed beforehand
 * and passed into the constructor. All state is read-only after construction, and HasConflicts
 * reads the same result that ApplyShelve branches on, so a caller can check it first. When
 * conflicts exist, ApplyShelve hands the stored progress, source, mount point, conflicts and
 * result to the merge view as a changeset cherry-pick and changes nothing else. Otherwise it
 * processes the merges directly, deletes the shelveset's changeset when ProcessMerges returns
 * true, and shows any per-item errors through the report.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Serialization;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow.Update
{
    internal sealed class ApplyShelveAfterSwitchOperations : IApplyShelveAfterSwitchOperations
    {
        /// <summary>
        /// True when the precomputed merge result holds conflicts; ApplyShelve uses the same test
        /// to choose between the merge view and a direct apply.
        /// </summary>
        bool IApplyShelveAfterSwitchOperations.HasConflicts
        {
            get { return mMergeResult.ResultConflicts.HasConflicts(); }
        }

        internal ApplyShelveAfterSwitchOperations(
            WorkspaceInfo wkInfo,
            MergeCmdImpl mergeCmdImpl,
            MergeSource mergeSource,
            MergeResult mergeResult,
            MountPointWithPath mountPointWithPath,
            ObjectInfo objectInfo,
            StoreMergeProgress storeMergeProgress,
            MergeConflictArray solvedConflicts,
            ICmdNotifier notifier,
            IMergeViewLauncher mergeViewLauncher,
            IApplyShelveReport applyShelveReport)
        {
            mWkInfo = wkInfo;
            mMergeCmdImpl = mergeCmdImpl;
            mMergeSource = mergeSource;
            mMergeResult = mergeResult;
            mMountPointWithPath = mountPointWithPath;
            mObjectInfo = objectInfo;
            mStoreMergeProgress = storeMergeProgress;
            mSolvedConflicts = solvedConflicts;
            mNotifier = notifier;
            mMergeViewLauncher = mergeViewLauncher;
            mApplyShelveReport = applyShelveReport;
        }

        void IApplyShelveAfterSwitchOperations.ApplyShelve()
        {
            // Reports the cherry-pick stage with the source id negated; the notifier may be
            // null-tolerant, but it is passed unchanged.
            NotifyCmdStage.Notify(
                mNotifier, null, BaseCommandsLocalization.Name.CherryPickingChangeset,
                new object[] { -mMergeSource.srcCsetId });

            // With conflicts, nothing is written here; the whole calculated merge is forwarded so
            // the merge view can resume from it instead of recomputing.
            if (mMergeResult.ResultConflicts.HasConflicts())
            {
                mMergeViewLauncher.FromCalculatedMerge(
                    mMergeSource.repInfo.GetRepSpec(),
                    mObjectInfo,
                    EnumMergeType.ChangesetCherryPick,
                    new CalculatedMergeResult
                    {
                        StoreMergeProgress = mStoreMergeProgress,
                        MergeSource = mMergeSource,
                        MountPoint = mMountPointWithPath,
                        MergeConflicts = mSolvedConflicts,
                        MergeResult = mMergeResult
                    },
                    true);

                // Returning here skips the changeset deletion and error report below, which only
                // apply to the direct path.
                return;
            }

            // The direct path may only run on a result with no directory conflicts left; this
            // check runs before any workspace change.
            AssertNoPendingDirectoryConflicts.Check(mMergeResult);

            // Every change is applied with the forced contributor, since no conflicts remain to
            // choose between.
            MergeResolutionOptions mergeResolutionOptions = new MergeResolutionOptions(
                "Forced", MergeContributorType.Forced,
                false, false);

            ApplyMerge applyMerge = BuildMerge.ApplyMergeImplForShelve(
                mWkInfo, mNotifier, null);

            List<ItemError> errors = new List<ItemError>();

            // ProcessMerges appends item failures to errors instead of stopping, and files are not
            // checked out; its return value decides the deletion below.
            bool bIsCherryPickedChangeset = mMergeCmdImpl.ProcessMerges(
                applyMerge,
                mMergeSource,
                mMergeResult,
                mMountPointWithPath,
                mSolvedConflicts,
                mergeResolutionOptions,
                MergeFileCheckoutMode.DoNotCheckOutFiles,
                new List<string>(),
                errors);

            if (bIsCherryPickedChangeset)
            {
                // mObjectInfo must be a ChangesetInfo here, otherwise the cast throws
                // InvalidCastException before the delete runs.
                Plastic.API.DeleteChangeset(
                    mMountPointWithPath.RepSpec,
                    (ChangesetInfo)mObjectInfo);
            }

            // The report appears only when errors were collected and a report was supplied; with a
            // null report, errors are not shown.
            if (errors.Count == 0 ||
                mApplyShelveReport == null)
                return;

            mApplyShelveReport.Show(mWkInfo, errors);
        }

        void IApplyShelveAfterSwitchOperations.PrintConflicts()
        {
        }

        /// <summary>
        /// Everything below is set once in the constructor and shared by HasConflicts and
        /// ApplyShelve.
        /// </summary>
        readonly ICmdNotifier mNotifier;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IApplyShelveReport mApplyShelveReport;
        readonly WorkspaceInfo mWkInfo;
        readonly MergeCmdImpl mMergeCmdImpl;
        readonly MergeSource mMergeSource;
        readonly MergeResult mMergeResult;
        readonly MountPointWithPath mMountPointWithPath;
        readonly ObjectInfo mObjectInfo;
        readonly StoreMergeProgress mStoreMergeProgress;
        readonly MergeConflictArray mSolvedConflicts;
    }
}
