using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow
{
    public interface IMergeViewLauncher
    {
        void MergeFrom(
            RepositorySpec repSpec,
            RepObjectInfo objectInfo,
            EnumMergeType mergeType,
            bool showDiscardChangesButton);

        void MergeFromInterval(
            RepositorySpec repSpec,
            RepObjectInfo objectInfo,
            RepObjectInfo endOrDestinationObjectInfo,
            EnumMergeType mergeType,
            bool showDiscardChangesButton);
    }
}
