/*
 * Caches parsed syntax trees together with the text encoding of their source, keyed by revision
 * id. It is filled from semantic file conflicts (base, source and destination trees) and from
 * modified differences (base and revised trees), so later steps can reuse the trees without
 * reparsing.
 */
using System.Collections.Generic;
using System.Text;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Difference = Codice.CM.Common.Merge.Difference;
using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    /// <summary>
    /// Pairs a parsed tree with the encoding of the file it was parsed from.
    /// </summary>
    public class TreeNodeWithEncoding
    {
        internal readonly TreeNode Node;
        internal readonly Encoding Encoding;

        internal TreeNodeWithEncoding(TreeNode node, Encoding encoding)
        {
            Node = node;
            Encoding = encoding;
        }
    }

    public class ContributorTreeNodes
    {
        public int Count { get { return mTreeNodes.Count; } }

        public bool ContainsTreeNode(long revId)
        {
            return mTreeNodes.ContainsKey(revId);
        }

        public bool TryGetTreeNode(long revId, out TreeNodeWithEncoding treeNode)
        {
            return mTreeNodes.TryGetValue(revId, out treeNode);
        }

        /// <summary>
        /// An id of -1 is silently ignored. Dictionary.Add throws on a revision id that is already
        /// stored, so each revision may only be registered once.
        /// </summary>
        public void AddTreeNode(long revId, TreeNodeWithEncoding treeNode)
        {
            if (revId == -1) return;

            mTreeNodes.Add(revId, treeNode);
        }

        public void AddTreeNodesFromConflict(
            FileConflict conflict,
            SemanticMergeSource.FileTrees trees,
            Encoding baseEncoding,
            Encoding srcEncoding,
            Encoding dstEncoding)
        {
            // Each of the three revisions is stored under its own id with the encoding read from
            // its own file.
            AddTreeNode(conflict.Base.Id, new TreeNodeWithEncoding(trees.Base, baseEncoding));
            AddTreeNode(conflict.Src.RevInfo.Id, new TreeNodeWithEncoding(trees.Src, srcEncoding));
            AddTreeNode(conflict.Dst.RevInfo.Id, new TreeNodeWithEncoding(trees.Dst, dstEncoding));
        }

        public void AddTreeNodesFromDifference(
            Difference difference,
            AddedDifferenceCandidatesCalculator.AddedDifferenceTrees trees)
        {
            // The base tree goes under the base revision id and the revised tree under RevInfo's
            // id.
            AddTreeNode(difference.Base.Id, trees.SrcTree);
            AddTreeNode(difference.RevInfo.Id, trees.DstTree);
        }

        Dictionary<long, TreeNodeWithEncoding> mTreeNodes =
            new Dictionary<long, TreeNodeWithEncoding>();
    }
}
