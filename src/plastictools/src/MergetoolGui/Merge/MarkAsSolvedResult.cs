/*
 * Three outcomes: no conflict, marked, or marked indirectly.
 */
namespace MergetoolGui.Merge
{
    public enum MarkAsSolvedResult
    {
        NoConflict,
        Marked,
        IndirectMarked
    }
}
