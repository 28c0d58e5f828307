/*
 * Pairs source and destination nodes that share a Declaration.Id, records each pair's differences
 * in a shared DifferenceNodesCache, and leaves the unpaired nodes for later matching steps.
 * FindIdMatches must run before the GetRemaining methods. It copies the source list but consumes
 * the IdNodesCache it is given, removing each matched destination node from it. For every pair,
 * the children are diffed first, then the pair itself is tested for modification and rename.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class IdMatchesSearcher
    {
        internal IdMatchesSearcher(DifferenceNodesCache diffCache)
        {
            mDiffCache = diffCache;
        }

        internal void FindIdMatches(
            IList<Codice.Tree.TreeNode> srcNodes,
            IdNodesCache dstNodes,
            Codice.Tree.TreeNode srcParentNode,
            Codice.Tree.TreeNode dstParentNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mSrcParentNode = srcParentNode;
            mDstParentNode = dstParentNode;

            mSrcNodes = new List<Codice.Tree.TreeNode>(srcNodes);
            mDstNodes = dstNodes;

            // With no destination nodes nothing can match, so every source node stays in the
            // remaining list.
            if (!mDstNodes.HasNodes())
                return;

            foreach (Codice.Tree.TreeNode srcNode in mSrcNodes)
            {
                Codice.Tree.TreeNode dstNode = mDstNodes.GetSameIdNode(
                    srcNode.Declaration.Id);

                if(dstNode == null)
                    continue;

                // Matched source nodes are only collected here and removed after the loop, because
                // removing from mSrcNodes while enumerating it would throw.
                AddIdMatched(srcNode);
                SaveIdMatchedNodeDifferences(
                    srcNode, dstNode, textSettings, formatter);
                // Removing the destination node means a later source with the same id finds
                // nothing, and the node is left out of GetRemainingDstNodes.
                RemoveFromDstNodes(dstNode);
            }

            // mSrcIdMatches stays null when nothing matched, so there is nothing to remove.
            if (mSrcIdMatches == null)
                return;

            RemoveIdMatchesFromSrcNodes();
        }

        internal IList<Codice.Tree.TreeNode> GetRemainingSrcNodes()
        {
            return mSrcNodes;
        }

        internal IList<Codice.Tree.TreeNode> GetRemainingDstNodes()
        {
            // Returns a fresh list built from whatever the cache still holds.
            return mDstNodes.GetNodes();
        }

        void AddIdMatched(Codice.Tree.TreeNode srcNode)
        {
            if (mSrcIdMatches == null)
                mSrcIdMatches = new List<Codice.Tree.TreeNode>();

            mSrcIdMatches.Add(srcNode);
        }

        void RemoveFromDstNodes(Codice.Tree.TreeNode dstNode)
        {
            mDstNodes.Remove(dstNode);
        }

        void RemoveIdMatchesFromSrcNodes()
        {
            foreach (Codice.Tree.TreeNode srcNode in mSrcIdMatches)
            {
                mSrcNodes.Remove(srcNode);
            }
        }

        void SaveIdMatchedNodeDifferences(
            Codice.Tree.TreeNode srcNode,
            Codice.Tree.TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            GetNodeDifferences(
                srcNode, dstNode, textSettings, formatter, mDiffCache);

            // File declarations only have their children diffed; they are never recorded as
            // modified or renamed.
            if (srcNode.Declaration is FileDeclaration)
                return;

            // Modification and rename are checked independently, so one pair can be recorded as
            // both.
            if (TreeNodeComparer.Modifies(srcNode, dstNode, textSettings, formatter))
            {
                mDiffCache.AddModified(dstNode, mDstParentNode, srcNode);
            }

            if (TreeNodeComparer.Renames(srcNode, dstNode))
            {
                mDiffCache.AddMoved(
                    MovedType.Renamed, 
                    dstNode, mDstParentNode, 
                    srcNode, mSrcParentNode);
            }
        }

        static void GetNodeDifferences(
            Codice.Tree.TreeNode srcNode, 
            Codice.Tree.TreeNode dstNode, 
            TextComparer.Settings textSettings,
            IFormatter formatter,
            DifferenceNodesCache diffCache)
        {
            IdDiffNode differencer = new IdDiffNode();

            differencer.Diff(
                srcNode, dstNode, textSettings, formatter, diffCache);
        }

        IList<Codice.Tree.TreeNode> mSrcNodes;
        IdNodesCache mDstNodes;
        Codice.Tree.TreeNode mSrcParentNode;
        Codice.Tree.TreeNode mDstParentNode;
        IList<Codice.Tree.TreeNode> mSrcIdMatches;

        DifferenceNodesCache mDiffCache;
    }
}
