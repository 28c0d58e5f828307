/*
 * Opens a merge view from different starting points: a repository object, a branch together with
 * where incoming changes come from, an interval between two objects, or an already calculated
 * merge result. Every entry point also takes the repository, the merge type and whether to show a
 * discard-changes button.
 */
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow
{
    public interface IMergeViewLauncher
    {
        void MergeFrom(
            RepositorySpec repSpec,
            RepObjectInfo objectInfo,
            EnumMergeType mergeType,
            bool showDiscardChangesButton);

        void MergeFrom(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            EnumMergeType mergeType,
            ShowIncomingChangesFrom from,
            bool showDiscardChangesButton);

        void MergeFromInterval(
            RepositorySpec repSpec,
            RepObjectInfo objectInfo,
            RepObjectInfo endOrDestinationObjectInfo,
            EnumMergeType mergeType,
            bool showDiscardChangesButton);

        void FromCalculatedMerge(
            RepositorySpec repSpec,
            ObjectInfo objectInfo,
            EnumMergeType mergeType,
            CalculatedMergeResult calculatedMergeResult,
            bool showDiscardChangesButton);
    }
}
