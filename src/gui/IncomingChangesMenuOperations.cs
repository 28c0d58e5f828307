namespace PlasticGui.WorkspaceWindow.IncomingChanges
{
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
