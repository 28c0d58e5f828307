/*
 * Ten conflict actions: set a side or the result, diff, explain or show moves, view on the result,
 * or create a file.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public enum ConflictAction
    {
        SetSourceAsResult,
        SetDestinationAsResult,
        SetResult,
        Diff,
        ExplainMoveMove,
        ShowDivergentMove,
        ViewConflictOnResult,
        ViewMoveSrcOnResult,
        ViewMoveDstOnResult,
        CreateNewFile
    }
}
