/*
 * Compares the children of a source node with the children of a destination node and records the
 * result in a DifferenceNodesCache, which several passes can share. A subclass does the child
 * matching in the abstract Diff and returns the unmatched source children as deleted and the
 * unmatched destination children as added. The base class files both lists under their parents and
 * then runs a PositionMovesSearcher over the same lists.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal abstract class DiffNode
    {
        internal DifferenceNodesCache DifferencesCache { get { return mDifferencesCache; } }

        /// <summary>
        /// Entry point for callers that want results added to a cache they already hold; the cache
        /// is stored before delegating, so nothing goes into a fresh one.
        /// </summary>
        internal void Diff(
            TreeNode srcNode, TreeNode dstNode,
            TextComparer.Settings textSettings, IFormatter formatter,
            DifferenceNodesCache differencesCache)
        {
            mDifferencesCache = differencesCache;

            Diff(srcNode, dstNode, textSettings, formatter);
        }

        internal void Diff(TreeNode srcNode, TreeNode dstNode, TextComparer.Settings textSettings, IFormatter formatter)
        {
            // A cache set by the other overload or by an earlier call is kept and appended to;
            // only a standalone first call creates its own.
            if (mDifferencesCache == null) mDifferencesCache = new DifferenceNodesCache();

            // When either side has no children there is nothing to pair, so the whole other side
            // is recorded at once and the move search is skipped.
            if (CheckEmptyNodeList(srcNode, dstNode))
                return;

            IList<TreeNode> deletedNodes;
            IList<TreeNode> addedNodes;

            Diff(srcNode, dstNode, textSettings, formatter, out deletedNodes, out addedNodes);

            // The subclass must return non-null lists, because Count is read on both.
            AddDeletedNodes(deletedNodes, srcNode);
            AddAddedNodes(addedNodes, dstNode); 

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.DiffNode_FindPositionMoves);

            PositionMovesSearcher positionMovesSearcher = new PositionMovesSearcher(mDifferencesCache);
            positionMovesSearcher.FindMoves(deletedNodes, addedNodes, srcNode, dstNode, textSettings, formatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.DiffNode_FindPositionMoves);
        }

        bool CheckEmptyNodeList(TreeNode srcNode, TreeNode dstNode)
        {
            // This check runs first, so when neither node has children the destination's child
            // list goes to AddAddedNodes, which ignores null or empty lists, and true is still
            // returned.
            if (!srcNode.HasChildren)
            {
                mDifferencesCache.AddAddedNodes(
                    dstNode.Children,
                    dstNode);
                return true;
            }

            if (!dstNode.HasChildren)
            {
                mDifferencesCache.AddDeletedNodes(
                    srcNode.Children,
                    srcNode);
                return true;
            }

            return false;
        }

        void AddAddedNodes(IList<TreeNode> dstRemainingNodes, TreeNode dstNode)
        {
            if (dstRemainingNodes.Count == 0)
                return;

            mDifferencesCache.AddAddedNodes(
                dstRemainingNodes,
                dstNode);
        }

        void AddDeletedNodes(IList<TreeNode> srcRemainingNodes, TreeNode srcNode)
        {
            if (srcRemainingNodes.Count == 0)
                return;

            mDifferencesCache.AddDeletedNodes(
                srcRemainingNodes,
                srcNode);
        }

        protected abstract void Diff(TreeNode srcNode, TreeNode dstNode,
            TextComparer.Settings textSettings, IFormatter formatter,
            out IList<TreeNode> deletedNodes, out IList<TreeNode> addedNodes);

        internal abstract TreeNode GetMatchingNode(
            TreeNode added,
            List<TreeNode> deletedCandidatesList, List<TreeNode> addedList,
            TextComparer.Settings textSettings, IFormatter formatter);

        protected DifferenceNodesCache mDifferencesCache;
    }
}
