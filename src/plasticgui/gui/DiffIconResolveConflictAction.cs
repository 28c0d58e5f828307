/*
 * Adds a ResolveConflictAction value to the diff icon action info base class.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public class DiffIconResolveConflictAction : XDiffGui.Semantic.DiffIconConflictActionInfo
    {
        public Codice.CM.SemanticMerge.ResolveConflictAction ResolveConflictAction
        {
            get;set;
        }
    }
}
