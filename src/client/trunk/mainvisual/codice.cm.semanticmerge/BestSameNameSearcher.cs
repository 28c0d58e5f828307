/*
 * Pairs each added node with a deleted node that has the same declaration type and identifier,
 * using the lists held in DifferenceNodesCache. When several deleted nodes qualify, the one whose
 * declaration changed least is chosen. Each pair is recorded as modified, and the added
 * declaration takes the deleted declaration's Id. Both nodes are then removed from the cache. If
 * the parents share an Id, a position-move search runs on that parent. Otherwise a ParentChanged
 * move is recorded and the moved entries of the added node's descendants are dropped.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class BestSameNameSearcher
    {
        internal BestSameNameSearcher(
            ManualMatches manualMatches,
            DifferenceNodesCache diffCache,
            DeclarationModificationMeasurer declarationModificationMeasurer)
        {
            mManualMatches = manualMatches;
            mDifferencesCache = diffCache;
            mDeclarationModificationMeasurer = declarationModificationMeasurer;
            // The position search reads the same cache, so removals made here are visible to it.
            mMovedSearcher = new PositionMovesSearcher(mDifferencesCache);
        }

        internal void FindBestSameName(
            TextComparer.Settings textSettings, IFormatter formatter)
        {
            // MatchNodes removes entries from the cache's added list, so the loop walks a copy. It
            // goes backwards from the last added node.
            List<TreeNode> addedClone = new List<TreeNode>(mDifferencesCache.GetAdded());

            for (int i = addedClone.Count - 1; i >= 0; i--)
            {
                TreeNode added = addedClone[i];

                TreeNode deleted = GetBestSameNameNode(added);
                if (deleted == null)
                    continue;

                MatchNodes(deleted, added, textSettings, formatter);
            }
        }

        /// <summary>
        /// With one candidate, that candidate is returned without being measured. With several, the
        /// header comparison decides between them.
        /// </summary>
        TreeNode GetBestSameNameNode(TreeNode added)
        {
            List<TreeNode> candidates = GetCandidatesForBestSameName(added);

            if (candidates.Count == 0)
                return null;

            if (candidates.Count == 1)
                return candidates[0];

            return BestHeaderNode(added, candidates);
        }

        /// <summary>
        /// Deleted nodes qualify only if they are not manually unmatched from the added node, have
        /// the same declaration type and identifier, and pass MovedCandidateChecker.CanBeMoved.
        /// </summary>
        List<TreeNode> GetCandidatesForBestSameName(TreeNode added)
        {
            List<TreeNode> result = new List<TreeNode>();

            foreach (TreeNode deletedIt in mDifferencesCache.GetDeleted())
            {
                if (mManualMatches.IsManualUnmatchedNode(deletedIt, added))
                    continue;

                if (!DeclarationComparer.EqualsType(deletedIt.Declaration, added.Declaration))
                    continue;

                if (deletedIt.Declaration.Identifier !=
                    added.Declaration.Identifier)
                    continue;

                if (!MovedCandidateChecker.CanBeMoved(deletedIt, added))
                    continue;

                result.Add(deletedIt);
            }

            return result;
        }

        /// <summary>
        /// The bound starts at MAX_NUMBER_CHANGES and shrinks to the best rate found so far; a
        /// candidate must score strictly below it. If every candidate scores 1 or more, null is
        /// returned and the added node stays unmatched.
        /// </summary>
        TreeNode BestHeaderNode(TreeNode added, List<TreeNode> candidates)
        {
            TreeNode bestMatch = null;
            double maxChangesPerUnit = MAX_NUMBER_CHANGES;

            foreach (TreeNode deletedIt in candidates)
            {
                double changesPerUnit = mDeclarationModificationMeasurer.GetChangesPerUnit(
                    deletedIt.Declaration, added.Declaration, maxChangesPerUnit);

                if (changesPerUnit >= maxChangesPerUnit)
                    continue;

                bestMatch = deletedIt;
                maxChangesPerUnit = changesPerUnit;

                // Zero changes cannot be improved on, so the remaining candidates are skipped.
                if (maxChangesPerUnit == 0)
                    break;
            }

            return bestMatch;
        }

        /// <summary>
        /// The order matters here. The modification is recorded first, and then the Id is copied.
        /// The parents are looked up while both nodes are still in the cache, and only after that
        /// are they removed.
        /// </summary>
        void MatchNodes(TreeNode deletedNode, TreeNode addedNode,
            TextComparer.Settings textSettings, IFormatter formatter)
        {
            ModifiedNodesSearcher searcher = new ModifiedNodesSearcher(
                mManualMatches, mDifferencesCache, mDeclarationModificationMeasurer);

            searcher.AddNodeModified(deletedNode, addedNode, textSettings, formatter);

            // Copying the Id gives the added declaration the identity of the deleted declaration
            // it replaces.
            addedNode.Declaration.Id = deletedNode.Declaration.Id;

            TreeNode deletedParent = mDifferencesCache.GetDeletedParentNode(deletedNode);
            TreeNode addedParent = mDifferencesCache.GetAddedParentNode(addedNode);

            // The parents' Ids are equal when both nodes sit under the same parent scope.
            if (deletedParent.Declaration.Id == addedParent.Declaration.Id)
            {
                //the ones out of scope will be detected during the positions search
                mDifferencesCache.RemoveAdded(addedNode);
                mDifferencesCache.RemoveDeleted(deletedNode);

                // Removing the pair first keeps it out of the deleted and added lists that the
                // position search scans.
                FindPositionMoves(
                    deletedParent, addedParent, textSettings, formatter);
                return;
            }

            // A different parent Id means the node moved to another parent, so it is recorded as a
            // ParentChanged move.
            AddMovedOutOfScope(deletedNode, addedNode, deletedParent, addedParent);

            mDifferencesCache.RemoveAdded(addedNode);
            mDifferencesCache.RemoveDeleted(deletedNode);
        }

        /// <summary>
        /// This passes the cache's current deleted and added lists, together with the shared
        /// parents, to PositionMovesSearcher, and times the call.
        /// </summary>
        void FindPositionMoves(
            TreeNode deletedParent,
            TreeNode addedParent,
            TextComparer.Settings textSettings,
            IFormatter formatter)
        {
            SemanticTimer.Get().StartTimer(SemanticTimer.Type.DiffNode_FindPositionMoves);

            mMovedSearcher.FindMoves(
                mDifferencesCache.GetDeleted(),
                mDifferencesCache.GetAdded(),
                deletedParent,
                addedParent,
                textSettings,
                formatter);

            SemanticTimer.Get().StopTimer(SemanticTimer.Type.DiffNode_FindPositionMoves);
        }

        void AddMovedOutOfScope(TreeNode deletedNode, TreeNode addedNode,
            TreeNode deletedParent, TreeNode addedParent)
        {
            mDifferencesCache.AddMoved(
                MovedType.ParentChanged,
                addedNode, addedParent, deletedNode, deletedParent);

            RemoveMovedChildren(addedNode);
        }

        /// <summary>
        /// Walks the whole subtree under the moved node and removes each descendant's moved entry,
        /// so the move is reported only through the node itself.
        /// </summary>
        void RemoveMovedChildren(TreeNode movedNode)
        {
            if (!movedNode.HasChildren)
                return;

            foreach (TreeNode childNode in movedNode.Children)
            {
                mDifferencesCache.RemoveMoved(childNode);
                RemoveMovedChildren(childNode);
            }
        }

        ManualMatches mManualMatches;
        DifferenceNodesCache mDifferencesCache;
        DeclarationModificationMeasurer mDeclarationModificationMeasurer;
        PositionMovesSearcher mMovedSearcher;

        /// <summary>
        /// This is the starting ceiling for header change rates. Candidates rated at or above it
        /// are rejected.
        /// </summary>
        const double MAX_NUMBER_CHANGES = 1;
    }
}
