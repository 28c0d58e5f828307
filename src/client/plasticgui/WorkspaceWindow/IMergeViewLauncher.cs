using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow
{
    public interface IMergeViewLauncher
    {
        void MergeFrom(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            EnumMergeType mergeType,
            ShowIncomingChangesFrom from,
            bool showDiscardChangesButton);
    }
}
