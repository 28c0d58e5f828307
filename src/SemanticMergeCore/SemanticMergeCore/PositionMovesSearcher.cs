/*
 * Detects siblings that kept their identity but changed order between the source and destination
 * versions of a parent. Nodes added or deleted under the parents are set aside, and the remaining
 * lists are compared only when their counts are equal. The search repeatedly takes the node whose
 * index shifted most, records it as a PositionChanged move, and clears modified marks that come
 * only from empty lines. It then moves that node in the destination list to its source index, and
 * stops when no shifted node remains. mMovesCache remembers nodes already placed, so later
 * reorders keep them in place.
 */
using System;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class PositionMovesSearcher
    {
        /// <summary>
        /// Indices into the source list and the current destination list, not positions within the
        /// parents.
        /// </summary>
        class MovedMatch
        {
            internal int SrcPosition { get; private set; }
            internal int DstPosition { get; private set; }

            internal MovedMatch(int srcPosition, int dstPosition)
            {
                SrcPosition = srcPosition;
                DstPosition = dstPosition;
            }
        }

        /// <summary>
        /// A node paired with the destination-list index it should hold.
        /// </summary>
        class TreeNodeWithPosition
        {
            internal TreeNode Node { get; private set; }
            internal int Position { get; private set; }

            internal TreeNodeWithPosition(TreeNode node, int position)
            {
                Node = node;
                Position = position;
            }
        }

        /// <summary>
        /// With true, larger positions sort first; with false, smaller positions sort first.
        /// </summary>
        class PositionComparer : IComparer<TreeNodeWithPosition>
        {
            public PositionComparer(bool bAscendant)
            {
                mbAscendant = bAscendant;
            }

            public int Compare(TreeNodeWithPosition x, TreeNodeWithPosition y)
            {
                if (x.Position > y.Position)
                {
                    if (mbAscendant)
                        return -1;

                    return 1;
                }

                if (x.Position == y.Position)
                    return 0;

                if (mbAscendant)
                    return 1;

                return -1;
            }

            bool mbAscendant;
        }

        internal PositionMovesSearcher(
            DifferenceNodesCache differencesCache)
        {
            mDifferencesCache = differencesCache;
        }

        /// <summary>
        /// Works on copies of the parents' children, so the trees themselves are never reordered.
        /// </summary>
        internal void FindMoves(
            ICollection<TreeNode> deletedNodes,
            ICollection<TreeNode> addedNodes,
            TreeNode srcParentNode,
            TreeNode dstParentNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            List<TreeNode> srcPossibleMoves = RemoveNodes(new List<TreeNode>(srcParentNode.Children), deletedNodes);
            List<TreeNode> dstPossibleMoves = RemoveNodes(new List<TreeNode>(dstParentNode.Children), addedNodes);

            FindMoves(
                srcParentNode, srcPossibleMoves,
                dstParentNode, dstPossibleMoves,
                textSettings, formatter);
        }

        void FindMoves(
            TreeNode srcNode,
            List<TreeNode> srcPossibleMoves,
            TreeNode dstNode,
            List<TreeNode> dstPossibleMoves,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            // FindMovedWithBiggestPositionChanged reads both lists at the same index, so unequal
            // counts end the search with no moves.
            if (srcPossibleMoves.Count != dstPossibleMoves.Count)
                return;

            // Reset for each parent pair, since the cached indices refer to this destination list.
            mMovesCache = new List<TreeNodeWithPosition>();
            MovedMatch movedMatch;

            // Example: source [A,B,C] and destination [C,A,B]. C shifted by 2, the most, so it is
            // recorded and reinserted at index 2, giving [A,B,C]. The next search finds every
            // index matching and returns null.
            while ((movedMatch = FindMovedWithBiggestPositionChanged(
                srcNode, srcPossibleMoves, dstNode, dstPossibleMoves)) != null)
            {
                mDifferencesCache.AddMoved(
                    MovedType.PositionChanged,
                    dstPossibleMoves[movedMatch.DstPosition], dstNode,
                    srcPossibleMoves[movedMatch.SrcPosition], srcNode);

                RemovePositionMoveEmptyLinesModified(
                    srcPossibleMoves, dstPossibleMoves, movedMatch, 
                    textSettings, formatter);

                ReorderPossibleMoves(dstPossibleMoves, movedMatch);
            }
        }

        /// <summary>
        /// Keeps the node whose destination index differs most from its source index. Ties keep the
        /// lowest source index, because only a strictly larger shift replaces the best. Nodes
        /// skipped: those at the same index with the same Id, those absent from the destination
        /// list, and those whose TreeOperations.GetPosition is equal in both parents.
        /// </summary>
        MovedMatch FindMovedWithBiggestPositionChanged(
            TreeNode srcNode, List<TreeNode> srcPossibleMoves,
            TreeNode dstNode, List<TreeNode> dstPossibleMoves)
        {
            int srcPos = -1;
            int dstPos = -1;
            int maxDif = 0;

            for (int i = 0; i < srcPossibleMoves.Count; i++)
            {
                if (srcPossibleMoves[i].Declaration.Id == dstPossibleMoves[i].Declaration.Id)
                    continue;

                int posDest = FindNodePosition(
                    srcPossibleMoves[i], dstPossibleMoves);

                if (posDest == -1)
                    continue;

                int dif = Math.Abs(i - posDest);

                if (dif <= maxDif)
                    continue;

                if (TreeOperations.GetPosition(srcNode, srcPossibleMoves[i])
                    == TreeOperations.GetPosition(dstNode, dstPossibleMoves[posDest]))
                {
                    continue;
                }

                srcPos = i;
                dstPos = posDest;
                maxDif = dif;
            }

            if (maxDif == 0)
                return null;

            return new MovedMatch(srcPos, dstPos);
        }

        /// <summary>
        /// First drops the moved node's modified mark when it differs only in empty lines. The same
        /// check is then applied to one destination neighbour, found by Id on the source side. That
        /// neighbour is the first node when the source index is 0, otherwise the node right after
        /// the destination index, and none when the node sits last.
        /// </summary>
        void RemovePositionMoveEmptyLinesModified(
            List<TreeNode> srcPossibleMoves,
            List<TreeNode> dstPossibleMoves,
            MovedMatch movedMatch,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            TreeNode dstMoved = dstPossibleMoves[movedMatch.DstPosition];

            TreeNode srcMoved = srcPossibleMoves[movedMatch.SrcPosition];
            RemovePositionMoveEmptyLinesModified(
                srcMoved, dstMoved, textSettings, formatter, mDifferencesCache);

            TreeNode mustBeModifiedSrc = GetPossibleAffectedNode(
                movedMatch, dstPossibleMoves);

            if (mustBeModifiedSrc == null)
                return;

            srcMoved = FindNode(mustBeModifiedSrc, srcPossibleMoves);

            if (srcMoved == null)
                return;

            RemovePositionMoveEmptyLinesModified(
                srcMoved, mustBeModifiedSrc, textSettings, formatter, mDifferencesCache);
        }

        /// <summary>
        /// The mark is kept when the pair still differs with only empty lines ignored.
        /// </summary>
        static void RemovePositionMoveEmptyLinesModified(
            TreeNode srcMoved, TreeNode dstMoved,
            TextComparer.Settings textSettings, IFormatter formatter,
            DifferenceNodesCache differencesCache)
        {
            if (TreeNodeComparer.Modifies(srcMoved, dstMoved,
                    textSettings, formatter, CompareOptions.IgnoreEmptyLines))
                return;

            differencesCache.RemoveModified(dstMoved);
        }

        /// <summary>
        /// Nodes placed by earlier iterations are re-inserted first, at adjusted indices: increases
        /// from the highest index down, decreases from the lowest up. Then the moved node goes to
        /// its source index and joins mMovesCache.
        /// </summary>
        void ReorderPossibleMoves(
            List<TreeNode> dstPossibleMoves, MovedMatch movedMatch)
        {
            TreeNode movedDestination = dstPossibleMoves[movedMatch.DstPosition];

            List<TreeNodeWithPosition> movesToIncrease = new List<TreeNodeWithPosition>();
            List<TreeNodeWithPosition> movesToDecrease = new List<TreeNodeWithPosition>();

            BuildMovesToFix(movedMatch, movesToIncrease, movesToDecrease);

            FixPositions(dstPossibleMoves, movesToIncrease);
            FixPositions(dstPossibleMoves, movesToDecrease);

            FixPosition(dstPossibleMoves, movedDestination, movedMatch.SrcPosition);

            mMovesCache.Add(
                new TreeNodeWithPosition(movedDestination, movedMatch.SrcPosition));
        }

        /// <summary>
        /// A cached index above DstPosition gains one and an index above SrcPosition loses one, so
        /// an index above both keeps its value and is skipped. With DstPosition 0 and SrcPosition
        /// 3, index 2 becomes 3 while index 5 stays 5.
        /// </summary>
        void BuildMovesToFix(
            MovedMatch movedMatch,
            List<TreeNodeWithPosition> movesToIncreasePosition, 
            List<TreeNodeWithPosition> movesToDecreasePosition)
        {
            foreach (TreeNodeWithPosition positionMove in mMovesCache)
            {
                int newPosition = positionMove.Position;

                bool mustIncrease = positionMove.Position > movedMatch.DstPosition;                

                if (mustIncrease)
                    newPosition++;

                if (positionMove.Position > movedMatch.SrcPosition)
                    newPosition--;

                if (positionMove.Position == newPosition)
                    continue;

                if (mustIncrease)
                {
                    movesToIncreasePosition.Add(
                        new TreeNodeWithPosition(positionMove.Node, newPosition));
                    continue;
                }

                movesToDecreasePosition.Add(
                    new TreeNodeWithPosition(positionMove.Node, newPosition));
            }

            movesToIncreasePosition.Sort(new PositionComparer(true));
            movesToDecreasePosition.Sort(new PositionComparer(false));
        }

        /// <summary>
        /// Returns the first index with the same Declaration.Id, or -1.
        /// </summary>
        int FindNodePosition(TreeNode nodeToFind, List<TreeNode> nodes)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i].Declaration.Id == nodeToFind.Declaration.Id)
                    return i;
            }

            return -1;
        }

        void FixPositions(
            List<TreeNode> dstPossibleMoves,
            List<TreeNodeWithPosition> movesToFix)
        {
            foreach (TreeNodeWithPosition positionToChange in movesToFix)
            {
                FixPosition(dstPossibleMoves, positionToChange.Node, positionToChange.Position);
            }
        }

        /// <summary>
        /// Removing first shifts later elements down, so position is an index into the list after
        /// the removal.
        /// </summary>
        void FixPosition(
            List<TreeNode> dstPossibleMoves, TreeNode moved, int position)
        {
            dstPossibleMoves.Remove(moved);
            dstPossibleMoves.Insert(position, moved);
        }

        TreeNode FindNode(TreeNode nodeToFind, List<TreeNode> nodes)
        {
            foreach (TreeNode node in nodes)
            {
                if (node.Declaration.Id != nodeToFind.Declaration.Id)
                    continue;

                return node;
            }

            return null;
        }

        TreeNode GetPossibleAffectedNode(MovedMatch movedMatch, List<TreeNode> nodes)
        {
            if (movedMatch.SrcPosition == 0)
                return nodes[0];

            if (IsMovedToLastPosition(movedMatch.DstPosition, nodes.Count))
                return null;

            return nodes[movedMatch.DstPosition + 1];
        }

        bool IsMovedToLastPosition(int dstPosition, int nodesCount)
        {
            return dstPosition + 1 == nodesCount;
        }

        /// <summary>
        /// Mutates and returns the list it is given.
        /// </summary>
        List<TreeNode> RemoveNodes(List<TreeNode> nodes, 
            ICollection<TreeNode> nodesToRemove)
        {
            if (nodesToRemove == null || nodesToRemove.Count == 0)
                return nodes;

            foreach (TreeNode node in nodesToRemove)
                nodes.Remove(node);

            return nodes;
        }

        /// <summary>
        /// Nodes already placed in the destination list, with the index each was given.
        /// </summary>
        List<TreeNodeWithPosition> mMovesCache;
        DifferenceNodesCache mDifferencesCache;
    }
}
