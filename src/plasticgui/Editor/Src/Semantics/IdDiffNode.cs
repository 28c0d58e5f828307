/*
 * Matches the children of a source and a destination node by declaration id. IdMatchesSearcher
 * pairs source children with destination children indexed in an IdNodesCache, and what it leaves
 * unmatched becomes the deleted and added lists handed back to DiffNode.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class IdDiffNode : DiffNode
    {
        internal override TreeNode GetMatchingNode(
            TreeNode added,
            List<TreeNode> deletedCandidatesList, List<TreeNode> addedList,
            TextComparer.Settings textSettings, IFormatter formatter)
        {
            // Returns the first candidate with the same declaration id, or null when none has it.
            foreach (TreeNode deletedCandidate in deletedCandidatesList)
            {
                if (deletedCandidate.Declaration.Id != added.Declaration.Id)
                    continue;

                return deletedCandidate;
            }

            return null;
        }

        protected override void Diff(TreeNode srcNode, TreeNode dstNode,
            TextComparer.Settings textSettings, IFormatter formatter,
            out IList<TreeNode> deletedNodes, out IList<TreeNode> addedNodes)
        {
            IdNodesCache dstIdNodesCache = new IdNodesCache(dstNode.Children);

            IdMatchesSearcher idMatchesSearcher = new IdMatchesSearcher(mDifferencesCache);

            idMatchesSearcher.FindIdMatches(srcNode.Children, dstIdNodesCache,
                srcNode, dstNode, textSettings, formatter);

            deletedNodes = idMatchesSearcher.GetRemainingSrcNodes();
            addedNodes = idMatchesSearcher.GetRemainingDstNodes();
        }
    }
}
