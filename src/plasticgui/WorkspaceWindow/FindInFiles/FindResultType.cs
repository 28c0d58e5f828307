/*
 * Two outcomes: found on the source, or found on the destination.
 */
namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public enum FindResultType
    {
        FoundOnSource,
        FoundOnDestination
    }
}
