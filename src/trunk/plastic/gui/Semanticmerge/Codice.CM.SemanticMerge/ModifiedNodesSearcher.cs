/*
 * Pairs each source node with a destination node of the same name and records the pair in a shared
 * DifferenceNodesCache as modified, renamed, or both. FindModifiedNodes copies the source list and
 * asks BestMatchingSearcher for the best same-name candidate of each source node. For each match
 * it diffs the pair through TextDiffNode and takes the destination node out of the name cache.
 * Matched source nodes are dropped only after the loop, so GetRemainingSrcNodes and
 * GetRemainingDstNodes then return what is still unmatched.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    class ModifiedNodesSearcher
    {
        internal ModifiedNodesSearcher(
            ManualMatches manualMatches, DifferenceNodesCache diffCache,
            DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mManualMatches = manualMatches;
            mDiffCache = diffCache;
            mDeclarationModificationMeasurer = declarationModificationMeasurer;
            mBestMatchingSearcher = new BestMatchingSearcher(mManualMatches,
                declarationModificationMeasurer);
        }

        /// <summary>
        /// Works on a copy of srcNodes, so the caller's list is left as it was. When the
        /// destination cache is empty it returns at once, and every source node counts as
        /// remaining.
        /// </summary>
        internal void FindModifiedNodes(IList<TreeNode> srcNodes, NameNodesCache dstNodes,
            TreeNode srcParentNode, TreeNode dstParentNode, 
            TextComparer.Settings textSettings, IFormatter formatter )
        {
            mSrcNode = srcParentNode;
            mDstNode = dstParentNode;
            mSrcNodes = new List<TreeNode>(srcNodes);
            mDstNodes = dstNodes;
            if (!dstNodes.HasNodes())
                return;
            // The searcher gets the whole list, matched nodes included, on each step. Removing
            // matches inside the loop would also break the foreach, because a List<T> enumerator
            // throws if its list changes while it is being iterated.
            foreach (TreeNode srcNode in mSrcNodes)
            {
                TreeNode dstModifiedNode = GetDstModifiedNode(srcNode, textSettings, formatter);
                if (dstModifiedNode == null)
                    continue;
                SaveModifiedNodeDifferences(srcNode, dstModifiedNode, textSettings, formatter);
                AddModifiedNode(srcNode);
                // Taking the match out of the name cache stops a second source node from claiming
                // the same destination node.
                RemoveFromDstNodes(dstModifiedNode);
            }
            // mSrcModifiedNodes stays null until a first match is recorded, so null here means
            // there is nothing to remove.
            if (mSrcModifiedNodes == null)
                return;
            RemoveModifiedNodesFromSrcNodes();
        }
      
        /// <summary>
        /// Records dstNode as modified only when TreeNodeComparer reports a change. With no
        /// destination parent set, the parent is looked up among the cache's added nodes and kept
        /// in mDstNode, where later calls reuse it.
        /// </summary>
        internal void AddNodeModified(
            TreeNode srcNode, TreeNode dstNode, TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            if (!TreeNodeComparer.Modifies(srcNode, dstNode, textSettings, formatter))
                return;
            if (mDstNode == null)
                mDstNode = mDiffCache.GetAddedParentNode(dstNode);
            mDiffCache.AddModified(dstNode, mDstNode, srcNode);
        }
       
        /// <summary>
        /// Null until FindModifiedNodes has run; after that it holds the copied source nodes that
        /// found no match.
        /// </summary>
        internal IList<TreeNode> GetRemainingSrcNodes()
        {
            return mSrcNodes;
        }

        internal IList<TreeNode> GetRemainingDstNodes()
        {
            return mDstNodes.GetNodes();
        }

        /// <summary>
        /// The source Id is copied first, so the pair already shares one identity when the diff
        /// runs; WeightDeclarationModificationMeasurer, for example, scores declarations with equal
        /// Id as having zero changes. A rename is recorded on top of the modification, not in place
        /// of it.
        /// </summary>
        void SaveModifiedNodeDifferences(TreeNode srcNode, TreeNode dstNode, 
            TextComparer.Settings textSettings, IFormatter formatter)
        {
            dstNode.Declaration.Id = srcNode.Declaration.Id;
            GetNodeDifferences(srcNode, dstNode, textSettings, formatter);
            AddNodeModified(srcNode, dstNode, textSettings, formatter);
            if (!TreeNodeComparer.Renames(srcNode, dstNode))
                return;
            mDiffCache.AddMoved(MovedType.Renamed, dstNode, mDstNode, srcNode, mSrcNode);
        }

        /// <summary>
        /// Only destination nodes whose identifier equals the source node's are offered as
        /// candidates; null means none of them qualified.
        /// </summary>
        TreeNode GetDstModifiedNode(TreeNode srcNode, TextComparer.Settings textSettings, 
            IFormatter formatter)
        {
            return mBestMatchingSearcher.GetBestMatchingSameNameNode(srcNode, mSrcNodes,
                mDstNodes.GetSameNameNodes(srcNode.Declaration.Identifier), textSettings, formatter);
        }

        void AddModifiedNode(TreeNode srcNode)
        {
            if (mSrcModifiedNodes == null)
                mSrcModifiedNodes = new List<TreeNode>();
            mSrcModifiedNodes.Add(srcNode);
        }

        void RemoveFromDstNodes(TreeNode dstNode)
        {
            mDstNodes.Remove(dstNode);
        }

        void RemoveModifiedNodesFromSrcNodes()
        {
            foreach (TreeNode srcModifiedNode in mSrcModifiedNodes)
            {
                mSrcNodes.Remove(srcModifiedNode);
            }
        }

        /// <summary>
        /// A fresh TextDiffNode for each pair writes the nested differences of the two nodes into
        /// the shared diff cache.
        /// </summary>
        void GetNodeDifferences(TreeNode srcNode, TreeNode dstNode, 
            TextComparer.Settings textSettings, IFormatter formatter)
        {
            TextDiffNode textDiffNode = new TextDiffNode(mManualMatches,
                mDeclarationModificationMeasurer);
            textDiffNode.Diff(srcNode, dstNode, textSettings, formatter, mDiffCache);
        }

        ManualMatches mManualMatches;
        DeclarationModificationMeasurer mDeclarationModificationMeasurer;

        BestMatchingSearcher mBestMatchingSearcher;

        TreeNode mSrcNode;
        TreeNode mDstNode;
        IList<TreeNode> mSrcNodes;
        NameNodesCache mDstNodes;

        /// <summary>
        /// Source nodes matched so far. The list is created lazily and only ever appended to.
        /// </summary>
        IList<TreeNode> mSrcModifiedNodes;
        DifferenceNodesCache mDiffCache;
    }
}
