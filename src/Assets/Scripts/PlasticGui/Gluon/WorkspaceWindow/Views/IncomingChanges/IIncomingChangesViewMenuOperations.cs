/*
 * Declares the incoming changes view menu operations and a byte flags enum with one bit per
 * operation; GetSelectedIncomingChangesGroupInfo is the only method without a flag.
 */
namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public interface IIncomingChangesViewMenuOperations
    {
        SelectedIncomingChangesGroupInfo GetSelectedIncomingChangesGroupInfo();
        void MergeContributors();
        void MergeKeepingSourceChanges();
        void MergeKeepingWorkspaceChanges();
        void DiffYoursWithIncoming();
        void DiffIncomingChanges();
        void CopyFilePath(bool relativePath);
    }

    /// <summary>
    /// Values are powers of two, so all six bits together make 63 and MergeContributors |
    /// DiffIncomingChanges is 17.
    /// </summary>
    [System.Flags]
    public enum IncomingChangesMenuOperations : byte
    {
        None = 0,
        MergeContributors = 1,
        MergeKeepingSourceChanges = 2,
        MergeKeepingWorkspaceChanges = 4,
        DiffYoursWithIncoming = 8,
        DiffIncomingChanges = 16,
        CopyFilePath = 32
    }
}
