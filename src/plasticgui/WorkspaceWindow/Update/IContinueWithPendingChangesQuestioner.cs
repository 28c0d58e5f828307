/*
 * Contract with one parameterless call that returns a bool answer.
 */
namespace PlasticGui.WorkspaceWindow.Update
{
    public interface IContinueWithPendingChangesQuestioner
    {
        bool ContinueWithPendingChanges();
    }
}
