/*
 * Groups items linked by cross-file moves for a three-way merge. A caller runs three steps in
 * order over collections it owns. CalculateMultiFileDiffsByLanguage diffs all possible
 * contributors of each language together. CalculateRefactorGroups turns the moved entries of those
 * diffs into groups of item ids. CalculateMultiFileDiffsForRefactorGroups recomputes a multi-file
 * diff limited to each group's items. GetRefactorGroupMultiFileDiffs later finds an item's group
 * and that group's diff. Each step checks the cancel token between iterations and returns early,
 * leaving its output partly filled.
 */
using System.Collections.Generic;

using Codice.Utils;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.MultiFile
{
    public static class RefactorGroupConflictsCalculator
    {
        /// <summary>
        /// Returns null when the group list is null, when no group contains the item, or when the
        /// group has no stored diff, for instance because cancellation stopped the last step before
        /// reaching it.
        /// </summary>
        public static SemanticDiffInfoPair GetRefactorGroupMultiFileDiffs(
            List<RefactorGroup> refactorGroups,
            Dictionary<RefactorGroup, SemanticDiffInfoPair> refactorGroupMultiFileDiffs,
            long itemId)
        {
            RefactorGroup refactorGroup = GetRefactorGroupFromItem(refactorGroups, itemId);
            if (refactorGroup == null)
                return null;

            SemanticDiffInfoPair multifileDifferences;
            if (!refactorGroupMultiFileDiffs.TryGetValue(refactorGroup, out multifileDifferences))
                return null;

            return multifileDifferences;
        }

        public static void CalculateMultiFileDiffsByLanguage(
            List<SemanticDiffInfoPair> multiFileDiffs,
            Dictionary<Language, List<MergeMoveContributor>> possibleMoveContributors,
            TextComparer.Settings textSettings,
            CancelToken cancelToken)
        {
            foreach (KeyValuePair<Language, List<MergeMoveContributor>> languageGroup in possibleMoveContributors)
            {
                if (IsCancelled(cancelToken))
                    return;

                // A language with exactly one contributor gets no combined diff, so its item never
                // joins a refactor group.
                if (languageGroup.Value.Count == 1)
                    continue;

                multiFileDiffs.Add(MultiFileDifferencesCalculator.CalculateMultiFileDifferences(
                    languageGroup.Value, languageGroup.Key, textSettings));
            }
        }

        public static void CalculateRefactorGroups(
            List<RefactorGroup> refactorGroups,
            List<SemanticDiffInfoPair> multiFileDiffs,
            IDeclarationItemDescriptor declarationItemDescriptor,
            CancelToken cancelToken)
        {
            foreach (SemanticDiffInfoPair multifileDiff in multiFileDiffs)
            {
                if (IsCancelled(cancelToken))
                    return;

                // Moves from both the base-to-source and the base-to-destination results are
                // passed in together, so a move on either side links its items.
                refactorGroups.AddRange(RefactorGroupsCalculator.GenerateRefactorGroups(
                    GetMoveDifferences(multifileDiff),
                    GetLanguage(multifileDiff),
                    declarationItemDescriptor));
            }
        }

        public static void CalculateMultiFileDiffsForRefactorGroups(
            Dictionary<RefactorGroup, SemanticDiffInfoPair> refactorGroupMultiFileDiffs,
            Dictionary<Language, List<MergeMoveContributor>> possibleMoveContributors,
            List<RefactorGroup> refactorGroups,
            TextComparer.Settings textSettings,
            CancelToken cancelToken)
        {
            foreach (RefactorGroup refactorGroup in refactorGroups)
            {
                if (IsCancelled(cancelToken))
                    return;

                List<MergeMoveContributor> refactorGroupMoveContributors = new List<MergeMoveContributor>();

                // The indexer throws KeyNotFoundException if the group's language is not a key.
                // Groups built by the previous step take their language from diffs computed over
                // these same keys.
                foreach (MergeMoveContributor moveContributor in possibleMoveContributors[refactorGroup.Language])
                {
                    if (refactorGroup.ItemIds.Contains(moveContributor.ItemId))
                        refactorGroupMoveContributors.Add(moveContributor);
                }

                // Checked again so that a cancel arriving during filtering stops the work before
                // the costlier diff runs.
                if (IsCancelled(cancelToken))
                    return;

                // Dictionary.Add throws if this group is already a key, so the dictionary must not
                // already hold any of these groups.
                refactorGroupMultiFileDiffs.Add(
                    refactorGroup,
                    MultiFileDifferencesCalculator.CalculateMultiFileDifferences(
                        refactorGroupMoveContributors, 
                        refactorGroup.Language, 
                        textSettings));
            }
        }

        static RefactorGroup GetRefactorGroupFromItem(List<RefactorGroup> refactorGroups, long itemId)
        {
            if (refactorGroups == null)
                return null;

            foreach (RefactorGroup refactorGroup in refactorGroups)
            {
                if (refactorGroup.ItemIds.Contains(itemId))
                    return refactorGroup;
            }

            return null;
        }

        /// <summary>
        /// Merges both sides' move lists into one new list, leaving the pair's own lists untouched.
        /// </summary>
        static List<DiffMoved> GetMoveDifferences(SemanticDiffInfoPair multiFileDiffs)
        {
            List<DiffMoved> moveDifferences = new List<DiffMoved>();
            moveDifferences.AddRange(multiFileDiffs.SrcDiffResult.Moved);
            moveDifferences.AddRange(multiFileDiffs.DstDiffResult.Moved);
            return moveDifferences;
        }

        static Language GetLanguage(SemanticDiffInfoPair multiFileDiffs)
        {
            return multiFileDiffs.Language;
        }

        static bool IsCancelled(CancelToken cancelToken)
        {
            // A null token means the work is never cancelled.
            if (cancelToken == null)
                return false;

            return cancelToken.IsCancelled();
        }
    }
}
