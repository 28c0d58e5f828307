/*
 * Two answers, DoNothing or ResolveConflicts, returned by IApplyShelveWithConflictsQuestioner.
 */
namespace PlasticGui.WorkspaceWindow.Update
{
    public enum ApplyShelveWithConflictsAction
    {
        DoNothing,
        ResolveConflicts
    }
}
