/*
 * Finds, for a node absent from a target tree, the chain of its ancestors in a source tree that
 * the target also lacks, stopping at the first ancestor the target already has. The source tree is
 * indexed only when a lookup first needs it, and the id-to-node map and the parent cache are built
 * together and kept for later calls. The public overload wraps the target tree in a new
 * TreeNodeFinder, while the internal one reuses a finder the caller supplies.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class MissingTreeNodeFinder
    {
        public MissingTreeNodeFinder(TreeNode fromTree)
        {
            mFromTree = fromTree;
        }

        public List<TreeNode> GetMissingNodes(TreeNode toTree,
            long declarationId,
            out long commonNodeDeclarationId,
            out int position)
        {
            TreeNodeFinder toFinder = new TreeNodeFinder(toTree);
            return GetMissingNodes(toFinder,
                declarationId,
                out commonNodeDeclarationId,
                out position);
        }

        /// <summary>
        /// This method returns the list of the missing tree nodes in "fromTree"
        /// comparing to "toTree" from "declarationId" to the first one that is present
        /// in "toTree"
        /// </summary>
        internal List<TreeNode> GetMissingNodes(TreeNodeFinder toNodeFinder,
            long declarationId,
            out long commonNodeDeclarationId,
            out int position)
        {
            // A node the target already has needs nothing restored, so the out values point at the
            // node itself and the method returns null rather than an empty list.
            if (toNodeFinder.ContainsNode(declarationId))
            {
                commonNodeDeclarationId = declarationId;
                position = 0;
                return null;
            }

            Initialized();

            var result = new List<TreeNode>();
            commonNodeDeclarationId = NULL_DECLARATION_ID;
            position = 0;

            // An id the source tree does not know gives an empty list, with
            // commonNodeDeclarationId left at -1.
            if (!mFromNodesCache.ContainsKey(declarationId))
            {
                return result;
            }

            long currentDeclarationId = declarationId;

            // Each pass adds the current node, records its position under its parent and climbs
            // one level. Example: with source chain 10 under 7 under 3 and a target holding only
            // 3, pass one adds 10 and pass two adds 7 and finds 3. The list is then reversed to
            // [7, 10], the common id is 3, and position is that of 7 under 3.
            while (currentDeclarationId != NULL_DECLARATION_ID)
            {
                result.Add(GetFromNodeByDeclarationId(currentDeclarationId));

                position = mFromParentNodeCache.GetPosition(currentDeclarationId);

                currentDeclarationId = mFromParentNodeCache.GetParentId(
                    currentDeclarationId);

                if (currentDeclarationId == NULL_DECLARATION_ID) //case for common ancestor not found
                    return result;

                if (toNodeFinder.ContainsNode(currentDeclarationId))
                {
                    commonNodeDeclarationId = currentDeclarationId;
                    result.Reverse();
                    return result;
                }
            }
            return result;
        }

        TreeNode GetFromNodeByDeclarationId(long declarationId)
        {
            TreeNode treeNode;
            if (mFromNodesCache.TryGetValue(declarationId, out treeNode))
                return treeNode;
            return null;
        }

        /// <summary>
        /// mFromParentNodeCache being non-null marks both caches as built, so the source tree is
        /// walked once.
        /// </summary>
        void Initialized()
        {
            if (mFromParentNodeCache != null)
                return;

            mFromParentNodeCache = ParentNodeCache.BuildFilledParentNodeCache(
                mFromTree, out mFromNodesCache);
        }

        const long NULL_DECLARATION_ID = -1L;

        Dictionary<long, TreeNode> mFromNodesCache;
        ParentNodeCache mFromParentNodeCache;
        TreeNode mFromTree;
    }
}
