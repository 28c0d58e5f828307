/*
 * Contract that tells whether a ConflictManagerInfo conflict is still unsolved.
 */
namespace MergetoolGui.Merge
{
    public interface IConflictSolvedStatusProvider
    {
        bool IsConflictUnsolved(ConflictManagerInfo conflict);
    }
}
