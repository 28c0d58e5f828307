/*
 * Contract that returns an ApplyShelveWithConflictsAction for a branch name and a shelveset id.
 */
namespace PlasticGui.WorkspaceWindow.Update
{
    public interface IApplyShelveWithConflictsQuestioner
    {
        ApplyShelveWithConflictsAction ApplyShelveWithConflicts(string branchName, long shelvesetId);
    }
}
