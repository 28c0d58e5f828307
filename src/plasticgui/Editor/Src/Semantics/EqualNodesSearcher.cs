/*
 * Pairs source nodes with destination nodes that share an identifier and compare equal, then
 * copies the source declaration ids onto each matched destination node and its descendants.
 * Matched nodes leave both pools, so each destination node pairs with at most one source node. The
 * leftovers are read afterwards through GetRemainingSrcNodes and GetRemainingDstNodes.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class EqualNodesSearcher
    {
        internal EqualNodesSearcher(ManualMatches manualMatches)
        {
            mManualMatches = manualMatches;
        }

        internal void FindEqualNodes(IList<TreeNode> srcNodes, NameNodesCache dstNodes)
        {
            // Works on a copy, so the caller's list is unchanged, while the destination cache is
            // edited in place.
            mSrcNodes = new List<TreeNode>(srcNodes);

            mDstNodes = dstNodes;

            foreach (TreeNode srcNode in mSrcNodes)
            {
                TreeNode equalDstNode = GetDstEqualNode(srcNode);

                if (equalDstNode == null)
                    continue;

                SetDstIds(srcNode, equalDstNode);

                // Source matches are removed only after the loop, because mSrcNodes is being
                // enumerated. The destination node is removed at once, so a later source node with
                // the same name cannot claim it.
                AddEqualNode(srcNode);
                RemoveFromDstNodes(equalDstNode);
            }

            if (mSrcEqualNodes == null)
                return;

            RemoveEqualNodesFromSrcNodes();
        }

        internal IList<TreeNode> GetRemainingSrcNodes()
        {
            return mSrcNodes;
        }

        internal NameNodesCache GetRemainingDstNodes()
        {
            return mDstNodes;
        }

        TreeNode GetDstEqualNode(TreeNode srcNode)
        {
            List<TreeNode> sameNameDstNodes = mDstNodes.GetSameNameNodes(
                srcNode.Declaration.Identifier);

            if (sameNameDstNodes == null)
                return null;

            foreach (TreeNode dstNode in sameNameDstNodes)
            {
                // A pair that was manually unmatched is never paired here, even when the two nodes
                // are equal.
                if (mManualMatches.IsManualUnmatchedNode(srcNode, dstNode))
                    continue;

                if (!TreeNodeComparer.EqualsNode(srcNode, dstNode))
                    continue;

                return dstNode;
            }

            return null;
        }

        void SetDstIds(TreeNode srcNode, TreeNode dstNode)
        {
            dstNode.Declaration.Id = srcNode.Declaration.Id;

            if (!dstNode.HasChildren)
                return;

            // Children are paired by index, so srcNode must have at least as many children as
            // dstNode.
            for (int childIndex = 0; childIndex < dstNode.Children.Count; childIndex++)
            {
                SetDstIds(srcNode.Children[childIndex], dstNode.Children[childIndex]);
            }
        }

        void AddEqualNode(TreeNode srcNode)
        {
            if (mSrcEqualNodes == null)
                mSrcEqualNodes = new List<TreeNode>();

            mSrcEqualNodes.Add(srcNode);
        }

        void RemoveFromDstNodes(TreeNode dstNode)
        {
            mDstNodes.Remove(dstNode);
        }

        void RemoveEqualNodesFromSrcNodes()
        {
            foreach (TreeNode srcNode in mSrcEqualNodes)
            {
                mSrcNodes.Remove(srcNode);
            }
        }

        ManualMatches mManualMatches;

        NameNodesCache mDstNodes;

        IList<TreeNode> mSrcNodes;
        IList<TreeNode> mSrcEqualNodes;
    }
}
