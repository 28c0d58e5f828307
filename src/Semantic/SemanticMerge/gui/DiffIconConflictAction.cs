/*
 * Adds a ConflictAction value to the diff icon action info base class.
 */
namespace Codice.CM.SemanticMerge.Gui
{
    public class DiffIconConflictAction : XDiffGui.Semantic.DiffIconConflictActionInfo
    {
        public Codice.CM.SemanticMerge.Gui.ConflictAction ConflictAction
        {
            get;set;
        }
    }
}
