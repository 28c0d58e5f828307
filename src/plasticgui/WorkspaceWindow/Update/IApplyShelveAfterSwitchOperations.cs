/*
 * Contract exposing HasConflicts, an ApplyShelve action and PrintConflicts.
 */
namespace PlasticGui.WorkspaceWindow.Update
{
    public interface IApplyShelveAfterSwitchOperations
    {
        bool HasConflicts { get; }

        void ApplyShelve();

        void PrintConflicts();
    }
}
