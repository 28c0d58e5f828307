/*
 * Computes the merge of a shelveset into the workspace and returns an object that holds the result
 * for a later apply. The repository's mount point is found first, the workspace's loaded changeset
 * becomes the merge destination, and the pending changes tree feeds the merge calculation. Nothing
 * is written to the workspace here; the returned operations object does that in ApplyShelve,
 * reusing the same merge command, progress store and conflict array.
 */
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.Client.Common;
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Serialization;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow.Update
{
    public class CalculateApplyShelveAfterSwitchOperations : ICalculateApplyShelveAfterSwitchOperations
    {
        public CalculateApplyShelveAfterSwitchOperations(
            ICmdNotifier notifier,
            IMergeViewLauncher mergeViewLauncher,
            IApplyShelveReport applyShelveReport)
        {
            mNotifier = notifier;
            mMergeViewLauncher = mergeViewLauncher;
            mApplyShelveReport = applyShelveReport;
        }

        IApplyShelveAfterSwitchOperations ICalculateApplyShelveAfterSwitchOperations.CalculateApplyShelve(
            WorkspaceInfo wkInfo, RepositoryInfo repInfo, long shelvesetId)
        {
            // One tree handler serves three lookups below: the mount point, the loaded changeset
            // and the pending changes tree.
            IWorkspaceTreeHandler workspaceTreeHandler =
                CmConnection.Get().GetWorkspaceTreeHandler();

            MountPointWithPath mountPointWithPath = GetMountPointForRep.Get(
                wkInfo, repInfo, null, workspaceTreeHandler);

            // The shelveset is the source and whatever changeset the workspace has loaded is the
            // destination, merged with cherry-pick branching options.
            MergeSource mergeSource = new MergeSource
            {
                repInfo = repInfo,
                srcCsetId = shelvesetId,
                dstCsetId = ((IWorkspaceLoadedChangesetFinder)workspaceTreeHandler).GetLoadedChangeset(
                    wkInfo, mountPointWithPath),
                mergeOptions = MergeOptions.BranchForCherrypicking
            };

            // Kept and handed on, because ApplyShelve later calls ProcessMerges on this same
            // instance.
            MergeCmdImpl mergeCmdImpl = new MergeCmdImpl(mNotifier);

            StoreMergeProgress storeMergeProgress = BuildMerge.ProgressForShelve(wkInfo);

            // Starts empty; this same array is passed to GetMergeResult and later reaches both the
            // merge view and ProcessMerges.
            MergeConflictArray solvedConflicts = new MergeConflictArray();

            // Pending workspace changes take part in the merge, so the result reflects local edits
            // as well as the loaded changeset.
            TreeChangedNode changesTree = workspaceTreeHandler.GetChangesTree(wkInfo);

            MergeResult mergeResult = mergeCmdImpl.GetMergeResult(
                wkInfo, mergeSource, mountPointWithPath.Mount,
                changesTree, storeMergeProgress,
                null, solvedConflicts, null, null);

            return new ApplyShelveAfterSwitchOperations(
                wkInfo, mergeCmdImpl, mergeSource, mergeResult,
                mountPointWithPath,
                Plastic.API.GetChangesetInfoFromId(wkInfo, shelvesetId),
                storeMergeProgress,
                solvedConflicts,
                mNotifier,
                mMergeViewLauncher,
                mApplyShelveReport);
        }

        readonly ICmdNotifier mNotifier;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IApplyShelveReport mApplyShelveReport;
    }
}
