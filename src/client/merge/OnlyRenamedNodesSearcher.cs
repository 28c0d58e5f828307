/*
 * Pairs source declarations with destination declarations that have the same type and the same
 * body text, ignoring empty lines, but a different identifier, and records each pair as a rename.
 * A paired destination node takes the source node's Id, is marked modified when
 * TreeNodeComparer.Modifies holds, and leaves the destination cache. Paired source nodes are
 * removed from the remaining source list after the scan. Callers read the leftovers through
 * GetRemainingSrcNodes and GetRemainingDstNodes.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class OnlyRenamedNodesSearcher
    {
        internal OnlyRenamedNodesSearcher(
            ManualMatches manualMatches, DifferenceNodesCache diffCache)
        {
            mManualMatches = manualMatches;
            mDiffCache = diffCache;
        }

        /// <summary>
        /// The destination cache passed in is mutated, not copied. Renamed source nodes are only
        /// collected during the loop and removed afterwards, because mSrcNodes is being enumerated.
        /// Removing each matched destination node keeps later source nodes from pairing with it.
        /// </summary>
        internal void FindRenamedNodes(
            IList<TreeNode> srcNodes,
            NameNodesCache dstNodes,
            TreeNode srcParentNode,
            TreeNode dstParentNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            mSrcNode = srcParentNode;
            mDstNode = dstParentNode;

            mSrcNodes = new List<TreeNode>(srcNodes);
            mDstNodes = dstNodes;

            if (!dstNodes.HasNodes())
                return;

            foreach(TreeNode srcNode in mSrcNodes)
            {
                TreeNode dstRenamedNode = GetDstRenamedNode(srcNode);

                if (dstRenamedNode == null)
                    continue;

                dstRenamedNode.Declaration.Id = srcNode.Declaration.Id;

                AddRenamedNode(srcNode);

                SaveRenamedNodeDifferences(
                    srcNode, dstRenamedNode, textSettings, formatter);

                RemoveFromDstNodes(dstRenamedNode);
            }

            if (mSrcRenamedNodes == null)
                return;

            RemoveRenamedNodesFromSrcNodes();
        }

        internal IList<TreeNode> GetRemainingSrcNodes()
        {
            return mSrcNodes;
        }

        internal NameNodesCache GetRemainingDstNodes()
        {
            return mDstNodes;
        }

        /// <summary>
        /// Scans every destination node, and the last acceptable one wins. A node that
        /// MovedCandidateChecker refuses, or one with an empty identifier, yields null.
        /// </summary>
        TreeNode GetDstRenamedNode(TreeNode srcNode)
        {
            if (!MovedCandidateChecker.CanBeRenamed(srcNode))
                return null;

            if (string.IsNullOrEmpty(srcNode.Declaration.Identifier))
                return null;

            TreeNode dstRenamedNode = null;
            foreach (TreeNode dstNode in mDstNodes.GetNodes())
            {
                if (mManualMatches.IsManualUnmatchedNode(srcNode, dstNode))
                    continue;

                // GetTypeReplacement should only be necessary to find modified nodes
                // nodes with different type means also identifier changed
                if (!DeclarationComparer.EqualsType(srcNode.Declaration, dstNode.Declaration))
                    continue;

                if (!HasSameContent(srcNode, dstNode))
                    continue;

                // This can happen if there are several candidates and we already have it
                if (srcNode.Declaration.Identifier
                    == dstNode.Declaration.Identifier)
                    return null;

                dstRenamedNode = dstNode;
            }

            return dstRenamedNode;
        }

        /// <summary>
        /// Nodes without a body declaration, or with an empty body on either side, never count as
        /// having the same content.
        /// </summary>
        bool HasSameContent(TreeNode srcNode, TreeNode dstNode)
        {
            if (!(srcNode.Declaration is IBodyDeclaration))
                return false;

            string srcBody = ((IBodyDeclaration)srcNode.Declaration).Body;

            if (string.IsNullOrEmpty(srcBody))
                return false;

            string dstBody = ((IBodyDeclaration)dstNode.Declaration).Body;

            if (string.IsNullOrEmpty(dstBody))
                return false;

            return TextComparer.StandardCompare(
                srcBody, dstBody, CompareOptions.IgnoreEmptyLines);
        }

        /// <summary>
        /// When no destination parent was given, it is taken from the cache for the first renamed
        /// node and stays in the field for the rest of the call. The rename move is recorded only
        /// when a source parent was given.
        /// </summary>
        void SaveRenamedNodeDifferences(
            TreeNode srcNode, TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            if (mDstNode == null)
                mDstNode = mDiffCache.GetAddedParentNode(dstNode);

            if (TreeNodeComparer.Modifies(srcNode, dstNode, textSettings, formatter))
            {
                mDiffCache.AddModified(dstNode, mDstNode, srcNode);
            }

            if (mSrcNode == null)
                return;

            mDiffCache.AddMoved(
                MovedType.Renamed, dstNode, mDstNode, srcNode, mSrcNode);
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
            foreach (TreeNode renamed in mSrcRenamedNodes)
            {
                mSrcNodes.Remove(renamed);
            }
        }

        ManualMatches mManualMatches;
        DifferenceNodesCache mDiffCache;

        /// <summary>
        /// Parents given to FindRenamedNodes; either may be null.
        /// </summary>
        TreeNode mSrcNode;
        TreeNode mDstNode;

        IList<TreeNode> mSrcNodes;
        NameNodesCache mDstNodes;

        /// <summary>
        /// Created on the first rename; null means nothing was renamed.
        /// </summary>
        IList<TreeNode> mSrcRenamedNodes;
    }
}
