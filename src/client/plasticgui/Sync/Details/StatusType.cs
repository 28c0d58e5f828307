/*
 * Load status of sync details: pending, loading, up to date, or error.
 */
namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public enum StatusType
    {
        PendingToLoad,
        Loading,
        UpToDate,
        Error
    }
}
