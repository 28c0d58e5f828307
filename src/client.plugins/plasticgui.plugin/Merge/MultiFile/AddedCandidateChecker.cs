/*
 * Decides whether an added conflict or an added difference may be matched against deleted items of
 * the same language. Both checks first require that the language has deleted candidates on the
 * matching contributor side, then hand the item to SemanticChecker. The difference check also
 * skips revisions whose id already has a node in the shared contributor tree. The candidates
 * dictionary and the tree nodes are stored by reference from the constructor, so later changes to
 * them by their owner are visible to these checks.
 */
using System.Collections.Generic;

using Codice.CM.Common.Merge;
using Codice.Tree;

namespace PlasticGui.WorkspaceWindow.Merge.MultiFile
{
    public class AddedCandidateChecker : IAddedCandidateChecker
    {
        /// <summary>
        /// Deleted candidates grouped by language; a language without an entry never yields a
        /// candidate.
        /// </summary>
        Dictionary<Language, DeletedConflictCandidates> mConflictCandidates;

        /// <summary>
        /// Tree nodes already built; a revision id found here counts as processed.
        /// </summary>
        ContributorTreeNodes mContributorTreeNodes;

        public AddedCandidateChecker(
            Dictionary<Language, DeletedConflictCandidates> conflictCandidates,
            ContributorTreeNodes contributorTreeNodes)
        {
            mConflictCandidates = conflictCandidates;
            mContributorTreeNodes = contributorTreeNodes;
        }

        /// <summary>
        /// The cheap dictionary lookup runs before the semantic check, which is reached only when
        /// deletions exist on that side.
        /// </summary>
        bool IAddedCandidateChecker.IsPossibleCandidate(MergeConflict conflict, AddedContributor contributor, Language language)
        {
            if (!HasDeletedConflict(language, mConflictCandidates, contributor))
                return false;

            return SemanticChecker.IsSemanticConflict(conflict);
        }

        /// <summary>
        /// Already processed revisions are rejected first, so a difference is not matched twice.
        /// </summary>
        bool IAddedCandidateChecker.IsPossibleCandidate(Difference difference, AddedContributor contributor, Language language)
        {
            if (IsProcessed(difference.RevInfo.Id, mContributorTreeNodes))
                return false;

            if (!HasDeletedConflict(language, mConflictCandidates, contributor))
                return false;

            return SemanticChecker.IsSemanticDifference(difference);
        }

        static bool HasDeletedConflict(
            Language language,
            Dictionary<Language, DeletedConflictCandidates> conflictCandidates,
            AddedContributor contributor)
        {
            DeletedConflictCandidates candidates;
            if (!conflictCandidates.TryGetValue(language, out candidates))
                return false;

            // An added item on the source side needs a deletion on the source side, and likewise
            // for the destination.
            if (contributor == AddedContributor.Src && candidates.DeletedOnSrc.Count == 0)
                return false;

            if (contributor == AddedContributor.Dst && candidates.DeletedOnDst.Count == 0)
                return false;

            // A contributor that is neither Src nor Dst passes once the language has an entry.
            return true;
        }

        static bool IsProcessed(long revId, ContributorTreeNodes contributorTreeNodes)
        {
            return contributorTreeNodes.ContainsTreeNode(revId);
        }
    }
}
