/*
 * Bundles a moved-moved conflict with the source, base and destination trees it concerns, so all
 * four can be passed around as one object. The constructor sets every property, and each one stays
 * publicly settable.
 */
using Codice.Tree;
using Codice.CM.SemanticMerge;


namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class MoveMoveExplanation
    {
        public MovedMovedConflict Conflict { get; set; }
        public TreeNode SourceTree { get; set; }
        public TreeNode BaseTree { get; set; }
        public TreeNode DestinationTree { get; set; }

        public MoveMoveExplanation(TreeNode sourceTree, TreeNode baseTree, TreeNode destinationTree,
            MovedMovedConflict conflict)
        {
            SourceTree = sourceTree;
            BaseTree = baseTree;
            DestinationTree = destinationTree;
            Conflict = conflict;
        }
    }
}
