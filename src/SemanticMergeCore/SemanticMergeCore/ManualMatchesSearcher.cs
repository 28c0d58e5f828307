/*
 * Applies the user's manual matches to one level of source and destination nodes. Each source with
 * a manual match is paired with its chosen destination node, the pair's differences go into the
 * shared DifferenceNodesCache, and both nodes leave the remaining lists. FindManualMatches must
 * run first. It works on copies of both input lists, so the callers' lists are untouched. The
 * destination node takes on the source's Declaration.Id, so later id-based steps see the pair
 * under one id.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class ManualMatchesSearcher
    {
        internal ManualMatchesSearcher(
            ManualMatches manualMatches, 
            DifferenceNodesCache diffCache,
            DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mManualMatches = manualMatches;
            mDiffCache = diffCache;
            mDeclarationModificationMeasurer = declarationModificationMeasurer;
        }

        internal void FindManualMatches(
            IList<Codice.Tree.TreeNode> srcNodes,
            IList<Codice.Tree.TreeNode> dstNodes,
            Codice.Tree.TreeNode srcParentNode,
            Codice.Tree.TreeNode dstParentNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mSrcParentNode = srcParentNode;
            mDstParentNode = dstParentNode;

            mSrcNodes = new List<Codice.Tree.TreeNode>(srcNodes);
            mDstNodes = new List<Codice.Tree.TreeNode>(dstNodes);

            // The copies are made before this early return, so GetRemainingSrcNodes and
            // GetRemainingDstNodes still return every node when no manual match exists.
            if (!mManualMatches.HasManualMatches())
                return;

            foreach (Codice.Tree.TreeNode srcNode in mSrcNodes)
            {
                Codice.Tree.TreeNode dstNode = GetDstManualMatchedNode(srcNode);

                if (dstNode == null)
                    continue;

                // After this, TextDeclarationModificationMeasurer reports zero change between the
                // two declarations, because it returns 0 for equal ids without diffing.
                dstNode.Declaration.Id = srcNode.Declaration.Id;

                // Source removal waits until after the loop, because mSrcNodes is being
                // enumerated.
                AddManualMatched(srcNode);
                SaveManualMatchedNodeDifferences(srcNode, dstNode, textSettings, formatter);
                RemoveFromDstNodes(dstNode);
            }

            if (mSrcManualMatches == null) return;

            RemoveManualMatchesFromSrcNodes();
        }

        internal IList<Codice.Tree.TreeNode> GetRemainingSrcNodes()
        {
            return mSrcNodes;
        }

        internal IList<Codice.Tree.TreeNode> GetRemainingDstNodes()
        {
            return mDstNodes;
        }

        Codice.Tree.TreeNode GetDstManualMatchedNode(Codice.Tree.TreeNode srcNode)
        {
            return mManualMatches.GetManualMatchedNode(srcNode);
        }

        void AddManualMatched(Codice.Tree.TreeNode srcNode)
        {
            if (mSrcManualMatches == null)
                mSrcManualMatches = new List<Codice.Tree.TreeNode>();

            mSrcManualMatches.Add(srcNode);
        }

        void RemoveFromDstNodes(Codice.Tree.TreeNode dstNode)
        {
            mDstNodes.Remove(dstNode);
        }

        void RemoveManualMatchesFromSrcNodes()
        {
            foreach (Codice.Tree.TreeNode srcNode in mSrcManualMatches)
            {
                mSrcNodes.Remove(srcNode);
            }
        }

        void SaveManualMatchedNodeDifferences(
            Codice.Tree.TreeNode srcNode,
            Codice.Tree.TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            GetNodeDifferences(srcNode, dstNode, textSettings, formatter);

            // The parent comes from the recorded manual match, found in the destination tree, and
            // not from mDstParentNode. It is the parent saved when the match was added.
            Codice.Tree.TreeNode srcParentNode = mManualMatches.GetParentNode(dstNode);

            if (TreeNodeComparer.Modifies(srcNode, dstNode, textSettings, formatter))
            {
                mDiffCache.AddModified(dstNode, srcParentNode, srcNode);
            }

            // A rename is recorded as Renamed. A parent change is checked only when the name is
            // unchanged, so this method never records both move kinds for one pair.
            if (TreeNodeComparer.Renames(srcNode, dstNode))
            {
                 mDiffCache.AddMoved(
                     MovedType.Renamed, 
                     dstNode, srcParentNode, 
                     srcNode, mSrcParentNode);
            } 
            else
            {
                // When the saved parent has the same id as the destination parent of this level,
                // the node stayed in place, so no move is recorded.
                if (mDstParentNode.Declaration.Id == srcParentNode.Declaration.Id)
                    return;

                mDiffCache.AddMoved(
                    MovedType.ParentChanged, 
                    dstNode, srcParentNode, 
                    srcNode, mSrcParentNode);
            }
        }

        void GetNodeDifferences(
            Codice.Tree.TreeNode srcNode,
            Codice.Tree.TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            // The child differ receives the manual matches and the measurer, so both apply to the
            // children of the pair.
            TextDiffNode differencer = new TextDiffNode(mManualMatches, mDeclarationModificationMeasurer);

            differencer.Diff(
                srcNode, dstNode, textSettings, formatter, mDiffCache);
        }

        ManualMatches mManualMatches;

        IList<Codice.Tree.TreeNode> mSrcNodes;
        IList<Codice.Tree.TreeNode> mDstNodes;
        Codice.Tree.TreeNode mSrcParentNode;
        Codice.Tree.TreeNode mDstParentNode;
        IList<Codice.Tree.TreeNode> mSrcManualMatches;

        DifferenceNodesCache mDiffCache;
        DeclarationModificationMeasurer mDeclarationModificationMeasurer;
    }
}
