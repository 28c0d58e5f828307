/*
 * Picks, for one node, the closest counterpart in a list of candidate nodes, either among nodes
 * with the same identifier or among nodes whose identifier changed. The in-scope methods fix a
 * source node and scan the destination list; the out-of-scope methods fix a destination node and
 * scan the source list. Each candidate goes through the same filters: it must not be manually
 * unmatched, it must pass the identifier rule, and its declaration type must match. A candidate
 * that is a unique same-name match is returned at once; otherwise NodeModificationMeasurer rates
 * the remaining candidates, and the lowest rate under MAX_ALLOWED_CHANGES_PER_UNIT wins.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class BestMatchingSearcher
    {
        /// <summary>
        /// The measurer gets the same ManualMatches instance, so both see the same manual match and
        /// unmatch decisions.
        /// </summary>
        internal BestMatchingSearcher(
            ManualMatches manualMatches,
            DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mManualMatches = manualMatches;

            mNodeModificationMeasurer = new NodeModificationMeasurer(
                mManualMatches, declarationModificationMeasurer);
        }

        internal TreeNode GetBestMatchingSameNameNode(
            TreeNode srcNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            return GetBestMatchingNode(
                srcNode, srcNodes, dstNodes, false, textSettings, formatter);
        }

        /// <summary>
        /// Nodes that MovedCandidateChecker rejects for renaming get null without any candidate
        /// being scanned.
        /// </summary>
        internal TreeNode GetBestMatchingRenamedNode(
            TreeNode srcNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            if (!MovedCandidateChecker.CanBeRenamed(srcNode))
                return null;

            return GetBestMatchingNode(
                srcNode, srcNodes, dstNodes, true, textSettings, formatter);
        }

        /// <summary>
        /// The roles are reversed here: dstNode is fixed and srcNodes are the candidates. dstNodes
        /// is still needed, because IsUniqueMatch counts same-type nodes in both lists.
        /// </summary>
        internal TreeNode GetBestMatchingSameNameNodeOutOfScope(
            TreeNode dstNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            return GetBestMatchingNodeMultipleScopes(
                dstNode, srcNodes, dstNodes, false, textSettings, formatter);
        }

        internal TreeNode GetBestMatchingRenamedNodeOutOfScope(
            TreeNode dstNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            if (!MovedCandidateChecker.CanBeRenamed(dstNode))
                return null;

            return GetBestMatchingNodeMultipleScopes(
                dstNode, srcNodes, dstNodes, true, textSettings, formatter);
        }

        /// <summary>
        /// Scans dstNodes in order and keeps the candidate with the lowest modification rate. When
        /// bRenamedNodes is true, candidates must have a different identifier; when it is false,
        /// they must have the same one. An empty or null list returns null before the timer starts.
        /// </summary>
        TreeNode GetBestMatchingNode(
            TreeNode srcNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            bool bRenamedNodes,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            if (dstNodes == null || dstNodes.Count == 0)
                return null;

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.BestMatchingSearcher_GetBestMatchingNode);

            TreeNode result = null;
            // A candidate is accepted only if its rate is strictly below 0.5. For example, with
            // rates 0.4, 0.3 and 0.6, the best becomes 0.4, then 0.3, and 0.6 is skipped, so the
            // second candidate is returned.
            double result_rate = MAX_ALLOWED_CHANGES_PER_UNIT;

            foreach (TreeNode dstNodeIt in dstNodes)
            {
                if (mManualMatches.IsManualUnmatchedNode(srcNode, dstNodeIt))
                    continue;

                if (!HasValidIdentifier(srcNode, dstNodeIt, bRenamedNodes))
                {
                    continue;
                }

                if (!DeclarationComparer.EqualsType(srcNode.Declaration, dstNodeIt.Declaration))
                {
                    continue;
                }

                // In same-name mode, a non-empty identifier that is not on a Parametrizable
                // declaration makes this true for the first candidate that passed the filters
                // above. That candidate is returned without being measured.
                if (IsUniqueMatch(srcNode, dstNodeIt, srcNodes, dstNodes, bRenamedNodes))
                    return dstNodeIt;

                // The current best rate is passed in as the bound, so it tightens as better
                // candidates are found.
                double modification_rate = mNodeModificationMeasurer.GetMatchingRatio(
                    srcNode, dstNodeIt, result_rate, textSettings, formatter);

                // The comparison is strict, so among equal rates the earlier candidate in the list
                // is kept.
                if (modification_rate >= result_rate)
                    continue;

                result = dstNodeIt;
                result_rate = modification_rate;

                // A rate of zero cannot be beaten, so the scan ends early.
                if (result_rate == 0)
                    break;
            }

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.BestMatchingSearcher_GetBestMatchingNode);

            return result;
        }

        /// <summary>
        /// Mirrors GetBestMatchingNode, with the source list as the candidates and dstNode fixed.
        /// It returns null when srcNodes is null or empty.
        /// </summary>
        TreeNode GetBestMatchingNodeMultipleScopes(
            TreeNode dstNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            bool bRenamedNodes,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            if (srcNodes == null || srcNodes.Count == 0)
                return null;

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.BestMatchingSearcher_GetBestMatchingNode);

            TreeNode result = null;
            double result_rate = MAX_ALLOWED_CHANGES_PER_UNIT;

            foreach (TreeNode srcNodeIt in srcNodes)
            {
                if (mManualMatches.IsManualUnmatchedNode(srcNodeIt, dstNode))
                    continue;

                if (!HasValidIdentifier(srcNodeIt, dstNode, bRenamedNodes))
                {
                    continue;
                }

                if (!DeclarationComparer.EqualsType(srcNodeIt.Declaration, dstNode.Declaration))
                {
                    continue;
                }

                if (IsUniqueMatch(srcNodeIt, dstNode, srcNodes, dstNodes, bRenamedNodes))
                    return srcNodeIt;

                double modification_rate = mNodeModificationMeasurer.GetMatchingRatio(
                    srcNodeIt, dstNode, result_rate, textSettings, formatter);

                if (modification_rate >= result_rate)
                    continue;

                result = srcNodeIt;
                result_rate = modification_rate;

                if (result_rate == 0)
                    break;
            }

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.BestMatchingSearcher_GetBestMatchingNode);

            return result;
        }

        /// <summary>
        /// In same-name mode, the identifiers must be equal. In renamed mode, a source with an
        /// empty or null identifier accepts any candidate; otherwise the candidate's identifier
        /// must differ.
        /// </summary>
        bool HasValidIdentifier(TreeNode srcNode, TreeNode dstNode, bool bRenamedNodes)
        {
            if (!bRenamedNodes)
            {
                return (srcNode.Declaration.Identifier ==
                    dstNode.Declaration.Identifier);
            }

            if (string.IsNullOrEmpty(srcNode.Declaration.Identifier))
                return true;

            return (srcNode.Declaration.Identifier !=
                dstNode.Declaration.Identifier);
        }

        bool IsUniqueMatch(
            TreeNode srcNode,
            TreeNode dstNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes,
            bool bRenamedNodes)
        {
            //remaining nodes are either unmatched, added or deleted
            //so only same name nodes could be unique, we should never find a renamed
            if (bRenamedNodes)
                return false;

            // Unnamed and Parametrizable declarations count as unique only when their declaration
            // type appears exactly once in each list. Other declarations rely on the identifier
            // alone.
            if (string.IsNullOrEmpty(srcNode.Declaration.Identifier) &&
            !IsUniqueCandidate(srcNode, srcNodes, dstNodes))
                return false;

            if (srcNode.Declaration is Parametrizable &&
                !IsUniqueCandidate(srcNode, srcNodes, dstNodes))
                return false;

            return (srcNode.Declaration.Identifier ==
                        dstNode.Declaration.Identifier);
        }

        /// <summary>
        /// Counts compare srcNode against every node in each list. If srcNode is itself in
        /// srcNodes, that count includes it, so a count of 1 means no other node shares its type.
        /// </summary>
        bool IsUniqueCandidate(
            TreeNode srcNode,
            IList<TreeNode> srcNodes,
            IList<TreeNode> dstNodes)
        {
            //comparing only by type meaning name+result+access. Param count excluded
            return GetCandidatesCount(srcNode, srcNodes) == 1 &&
                GetCandidatesCount(srcNode, dstNodes) == 1;
        }

        /// <summary>
        /// This is a linear scan that counts how many candidates DeclarationComparer.EqualsType
        /// treats as the same type as the node.
        /// </summary>
        int GetCandidatesCount(TreeNode node, IList<TreeNode> candidateNodes)
        {
            int count = 0;

            foreach (TreeNode candidateIt in candidateNodes)
            {
                if (DeclarationComparer.EqualsType(node.Declaration, candidateIt.Declaration))
                    count++;
            }

            return count;
        }

        ManualMatches mManualMatches;
        NodeModificationMeasurer mNodeModificationMeasurer;

        /// <summary>
        /// This is the starting ceiling for modification rates. Candidates rated at or above it are
        /// never returned.
        /// </summary>
        const double MAX_ALLOWED_CHANGES_PER_UNIT = 0.5;
    }
}
