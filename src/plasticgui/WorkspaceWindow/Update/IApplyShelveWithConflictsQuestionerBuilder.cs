/*
 * Contract whose Get returns an IApplyShelveWithConflictsQuestioner.
 */
namespace PlasticGui.WorkspaceWindow.Update
{
    public interface IApplyShelveWithConflictsQuestionerBuilder
    {
        IApplyShelveWithConflictsQuestioner Get();
    }
}
