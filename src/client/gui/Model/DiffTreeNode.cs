/*
 * A tree node that can carry one difference and count the differences across its whole subtree.
 */
using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class DiffTreeNode : TreeNode
    {
        public Difference Difference { get; set; }
        public string Description { get; set; }

        public DiffTreeNode(Declaration declaration) : base(declaration)
        {
        }

        public bool HasDifference
        {
            get { return Difference != null; }
        }

        /// <summary>
        /// Counts this node plus all its descendants; a node with a difference and two children
        /// each holding one gives 3. Every child must be a DiffTreeNode, or the cast in the loop
        /// throws.
        /// </summary>
        public int GetNumDifferences()
        {
            int numDiffs = 0;

            if (Difference != null)
                numDiffs = 1;

            if (Children == null)
                return numDiffs;

            foreach (DiffTreeNode node in Children)
                numDiffs += node.GetNumDifferences();

            return numDiffs;
        }

    }
}
