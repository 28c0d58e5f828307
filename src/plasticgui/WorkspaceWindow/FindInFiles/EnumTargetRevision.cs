/*
 * Which revisions to target: both, the source only, or the destination only.
 */
namespace PlasticGui.WorkspaceWindow.FindInFiles
{
    public enum EnumTargetRevision
    {
        Both,
        Source,
        Destination
    }
}
