/*
 * A text-based DiffNode that classifies the children of a source and destination node pair. It
 * runs them through a fixed chain of searchers: manual matches, equal nodes by name, only-renamed
 * nodes, modified nodes, then renamed nodes. Each stage works only on the nodes the previous stage
 * left unmatched and records its findings in mDifferencesCache. Whatever remains at the end is
 * reported as deleted and added. GetMatchingNode finds, for an added node, a deleted node
 * elsewhere that matches it: first exact equality, then the best same-name match, then the best
 * renamed match.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class TextDiffNode : DiffNode
    {
        public TextDiffNode(ManualMatches manualMatches, DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mManualMatches = manualMatches;
            mDeclarationModificationMeasurer = declarationModificationMeasurer;
        }

        protected override void Diff(
            TreeNode srcNode, TreeNode dstNode,
            TextComparer.Settings textSettings,
            IFormatter formatter,
            out IList<TreeNode> deletedNodes, out IList<TreeNode> addedNodes)
        {
            IList<TreeNode> remainingDeletedList;
            IList<TreeNode> remainingAddedList;

            // Each stage is wrapped in a start and stop pair of its own SemanticTimer type.
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.TextDiffNode_ManualMatches);

            ManualMatchesSearcher manualMatchesSearcher = new ManualMatchesSearcher(
                mManualMatches, mDifferencesCache, mDeclarationModificationMeasurer);
            // Manual matches run first, so user-chosen pairings take priority over every automatic
            // match.
            manualMatchesSearcher.FindManualMatches(srcNode.Children, dstNode.Children, srcNode, dstNode, textSettings, formatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.TextDiffNode_ManualMatches);

            // Destination leftovers are indexed by name. The equal-nodes search receives this
            // cache instead of a destination list.
            NameNodesCache nameNodesCache = new NameNodesCache(
                manualMatchesSearcher.GetRemainingDstNodes());

            EqualNodesSearcher equalNodesSearcher = new EqualNodesSearcher(mManualMatches);

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.TextDiffNode_FindEqualNodes); 

            equalNodesSearcher.FindEqualNodes(
                manualMatchesSearcher.GetRemainingSrcNodes(), 
                nameNodesCache);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.TextDiffNode_FindEqualNodes); 

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.TextDiffNode_FindOnlyRenamedNodes); 

            // Only-renamed matching runs before modified-node matching, and broader renamed
            // matching runs last. A node claimed by a stricter stage is never seen by a looser
            // one.
            OnlyRenamedNodesSearcher renamedNodesSearcher = new OnlyRenamedNodesSearcher(
                mManualMatches, mDifferencesCache);
            renamedNodesSearcher.FindRenamedNodes(
                equalNodesSearcher.GetRemainingSrcNodes(),
                equalNodesSearcher.GetRemainingDstNodes(),
                srcNode, dstNode, textSettings, formatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.TextDiffNode_FindOnlyRenamedNodes); 

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.TextDiffNode_FindModifiedNodes);

            ModifiedNodesSearcher modifiedNodesSearcher = new ModifiedNodesSearcher(
                mManualMatches, mDifferencesCache, mDeclarationModificationMeasurer);
            modifiedNodesSearcher.FindModifiedNodes(
                renamedNodesSearcher.GetRemainingSrcNodes(),
                renamedNodesSearcher.GetRemainingDstNodes(),
                srcNode, dstNode, textSettings, formatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.TextDiffNode_FindModifiedNodes); 

            SemanticTimer.Get().StartTimer(SemanticTimer.Type.TextDiffNode_FindRenamedNodes); 

            // The final stage is the RenamedNodesSearcher from RenamedNodesSearcher.cs, which also
            // diffs each pair's children.
            RenamedNodesSearcher renamedNodesSearcher1 = new RenamedNodesSearcher(
                mManualMatches, mDifferencesCache, mDeclarationModificationMeasurer);
            renamedNodesSearcher1.FindRenamedNodes(
                modifiedNodesSearcher.GetRemainingSrcNodes(),
                modifiedNodesSearcher.GetRemainingDstNodes(),
                srcNode, dstNode, textSettings, formatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.TextDiffNode_FindRenamedNodes); 

            // Source nodes nobody matched count as deleted; unmatched destination nodes count as
            // added.
            remainingDeletedList = renamedNodesSearcher1.GetRemainingSrcNodes();
            remainingAddedList = renamedNodesSearcher1.GetRemainingDstNodes();

            deletedNodes = remainingDeletedList;
            addedNodes = remainingAddedList;
        }

        /// <summary>
        /// Returns the first candidate found in order of preference, or null if no stage finds one.
        /// </summary>
        internal override TreeNode GetMatchingNode(TreeNode added, List<TreeNode> deletedCandidatesList,
            List<TreeNode> addedList,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            TreeNode exactMatch = GetExactMatch(added, deletedCandidatesList);
            if (exactMatch != null)
                return exactMatch;

            exactMatch = GetBestMatchingSearcher().GetBestMatchingSameNameNodeOutOfScope(
                added, deletedCandidatesList, addedList, textSettings, formatter);
            if (exactMatch != null)
                return exactMatch;

            return GetBestMatchingSearcher().GetBestMatchingRenamedNodeOutOfScope(
                added, deletedCandidatesList, addedList, textSettings, formatter);
        }

        /// <summary>
        /// When several candidates are equal, the first in list order wins.
        /// </summary>
        TreeNode GetExactMatch(TreeNode added, List<TreeNode> deletedCandidatesList)
        {
            foreach (TreeNode deleted in deletedCandidatesList)
            {
                if (TreeNodeComparer.EqualsNode(deleted, added))
                    return deleted;
            }

            return null;
        }

        /// <summary>
        /// Created on first use and then reused for every later GetMatchingNode call on this
        /// instance.
        /// </summary>
        BestMatchingSearcher GetBestMatchingSearcher()
        {
            if (mBestMatchingSearcher == null)
            {
                mBestMatchingSearcher = new BestMatchingSearcher(mManualMatches, mDeclarationModificationMeasurer);
            }

            return mBestMatchingSearcher;
        }

        ManualMatches mManualMatches;
        DeclarationModificationMeasurer mDeclarationModificationMeasurer;
        BestMatchingSearcher mBestMatchingSearcher;
    }
}
