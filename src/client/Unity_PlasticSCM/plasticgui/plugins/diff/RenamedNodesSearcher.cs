/*
 * Pairs leftover source child nodes with destination nodes that look like renamed versions of
 * them, using BestMatchingSearcher. For each pair, the destination declaration takes the source's
 * Id. The children of the pair are diffed recursively through a new TextDiffNode, and modified and
 * renamed-move entries are recorded in the shared DifferenceNodesCache. Matched nodes are removed
 * from working copies of the input lists, which GetRemainingSrcNodes and GetRemainingDstNodes then
 * return.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class RenamedNodesSearcher
    {
        internal RenamedNodesSearcher(
            ManualMatches manualMatches, 
            DifferenceNodesCache diffCache,
            DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mManualMatches = manualMatches;
            mDiffCache = diffCache;
            mDeclarationModificationMeasurer = declarationModificationMeasurer;
            mBestMatchingSearcher = new BestMatchingSearcher(mManualMatches, declarationModificationMeasurer);
        }

        internal void FindRenamedNodes(
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            TreeNode srcParentNode, TreeNode dstParentNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mSrcNode = srcParentNode;
            mDstNode = dstParentNode;
            // Copies are made so that removing matched nodes never alters the caller's lists.
            mSrcNodes = new List<TreeNode>(srcNodes);
            mDstNodes = new List<TreeNode>(dstNodes);

            // Source nodes are only removed after the loop ends, because removing from mSrcNodes
            // while iterating over it would throw.
            foreach (TreeNode srcNode in mSrcNodes)
            {
                TreeNode dstNode = GetDstRenamedNode(srcNode, textSettings, formatter);
                if (dstNode == null)
                    continue;

                // From here on the destination declaration shares the source's Id, so both are
                // treated as the same declaration.
                dstNode.Declaration.Id = srcNode.Declaration.Id;

                // mSrcRenamedNodes is only created on the first match and is not cleared between
                // calls.
                AddRenamedNode(srcNode);

                SaveRenamedNodeDifferences(srcNode, dstNode, textSettings, formatter);
                // Removed at once so that no later source node can be paired with the same
                // destination node.
                RemoveFromDstNodes(dstNode);
            }

            // Null means no source node matched, so there is nothing to remove.
            if (mSrcRenamedNodes == null)
                return;

            RemoveRenamedNodesFromSrcNodes();
        }

        internal IList<TreeNode> GetRemainingSrcNodes()
        {
            return mSrcNodes;
        }

        internal IList<TreeNode> GetRemainingDstNodes()
        {
            return mDstNodes;
        }

        TreeNode GetDstRenamedNode(
            TreeNode srcNode, 
            TextComparer.Settings textSettings, 
            IFormatter formatter)
        {
            return mBestMatchingSearcher.GetBestMatchingRenamedNode(
                srcNode, mSrcNodes, mDstNodes, textSettings, formatter);
        }

        void SaveRenamedNodeDifferences(
            TreeNode srcNode, 
            TreeNode dstNode, 
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            GetNodeDifferences(srcNode, dstNode, textSettings, formatter);

            // Without a destination parent, one is taken from the cache's added-parent lookup. The
            // value stays in mDstNode for the remaining pairs.
            if (mDstNode == null)
                mDstNode = mDiffCache.GetAddedParentNode(dstNode);

            // A Modified entry is recorded only when the node itself changed; a pure rename adds
            // no Modified entry.
            if (TreeNodeComparer.Modifies(srcNode, dstNode, textSettings, formatter))
            {
                mDiffCache.AddModified(dstNode, mDstNode, srcNode);
            }

            // Without a source parent, no renamed move is recorded.
            if (mSrcNode == null)
                return;

            mDiffCache.AddMoved(
                MovedType.Renamed,
                dstNode, mDstNode,
                srcNode, mSrcNode);
        }

        void GetNodeDifferences(
            TreeNode srcNode, TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            // Each pair gets a new TextDiffNode that shares the manual matches, the measurer and
            // mDiffCache, so nested results land in the same cache.
            TextDiffNode nodeDiff = new TextDiffNode(mManualMatches, mDeclarationModificationMeasurer);
            nodeDiff.Diff(srcNode, dstNode, textSettings, formatter, mDiffCache);
        }

        void AddRenamedNode(TreeNode srcNode)
        {
            if (mSrcRenamedNodes == null)
                mSrcRenamedNodes = new List<TreeNode>();

            mSrcRenamedNodes.Add(srcNode);
        }

        void RemoveFromDstNodes(TreeNode dstNode)
        {
            mDstNodes.Remove(dstNode);
        }

        void RemoveRenamedNodesFromSrcNodes()
        {
            foreach (TreeNode srcRenamedNode in mSrcRenamedNodes)
            {
                mSrcNodes.Remove(srcRenamedNode);
            }
        }

        ManualMatches mManualMatches;
        DeclarationModificationMeasurer mDeclarationModificationMeasurer;
        BestMatchingSearcher mBestMatchingSearcher;

        TreeNode mSrcNode;
        TreeNode mDstNode;
        IList<TreeNode> mSrcNodes;
        IList<TreeNode> mDstNodes;
        IList<TreeNode> mSrcRenamedNodes;

        DifferenceNodesCache mDiffCache;
    }
}
