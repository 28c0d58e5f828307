/*
 * Splits a diff view's differences into refactor groups. Each refactor group lists item IDs. Every
 * entry in the Merged, Changed, Added, Moved or Deleted lists whose item ID belongs to a group is
 * moved into the same-named list of that group's RefactorDifferencesSet; entries in no group stay
 * where they were. The steps are: append one empty set per group, build a map from item ID to set
 * by group index, then process each of the five categories in turn.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.CM.SemanticMerge.MultiFile;

namespace PlasticGui.Diff.Semantic
{
    public static class SemanticDiffViewDifferencesAdapter
    {
        public static DiffViewDifferencesSet Adapt(
            DiffViewDifferencesSet diffSet,
            List<RefactorGroup> refactorGroups)
        {
            // Moves are made in the result of CreateCopy, and that result is what the caller gets
            // back.
            DiffViewDifferencesSet result = diffSet.CreateCopy();

            FillRefactorGroups(result, refactorGroups);

            return result;
        }

        /// <summary>
        /// Selects the matching list in both DiffViewDifferencesSet and RefactorDifferencesSet, so
        /// an entry keeps its category when it moves into a group.
        /// </summary>
        private enum DiffViewDifferencesType
        {
            Merged,
            Changed,
            Added,
            Moved,
            Deleted
        }

        static void FillRefactorGroups(DiffViewDifferencesSet result, List<RefactorGroup> refactorGroups)
        {
            // Sets are appended in group order, and the map built next pairs group i with
            // RefactorGroups[i].
            CreateEmptyRefactorGroups(result, refactorGroups.Count);

            Dictionary<long, RefactorDifferencesSet> itemIdRefactorDiffSetCache =
                CreateItemIdRefactorDiffSetCache(refactorGroups, result.RefactorGroups);

            FillRefactorGroupForDifferences(
                result, itemIdRefactorDiffSetCache, DiffViewDifferencesType.Merged);
            FillRefactorGroupForDifferences(
                result, itemIdRefactorDiffSetCache, DiffViewDifferencesType.Changed);
            FillRefactorGroupForDifferences(
                result, itemIdRefactorDiffSetCache, DiffViewDifferencesType.Added);
            FillRefactorGroupForDifferences(
                result, itemIdRefactorDiffSetCache, DiffViewDifferencesType.Moved);
            FillRefactorGroupForDifferences(
                result, itemIdRefactorDiffSetCache, DiffViewDifferencesType.Deleted);
        }

        static void FillRefactorGroupForDifferences(
            DiffViewDifferencesSet result,
            Dictionary<long, RefactorDifferencesSet> itemIdRefactorDiffSetCache,
            DiffViewDifferencesType differencesType)
        {
            List<DiffViewEntry> entries =
                GetDiffViewEntries(result, differencesType);

            // Walking backwards keeps RemoveAt from shifting entries not yet visited. Take [a, b,
            // c] where a and c belong to one group: i = 2 moves c, i = 1 keeps b and i = 0 moves
            // a. That leaves [b] and appends c, then a, to the group's list, the reverse of their
            // original order.
            for (int i = entries.Count - 1; i >= 0; i--)
            {
                DiffViewEntry entry = entries[i];

                long itemId = DiffViewEntryUtils.GetItemIdFromEntry(entry);

                RefactorDifferencesSet refactorDiffSet;

                if (!itemIdRefactorDiffSetCache.TryGetValue(itemId, out refactorDiffSet))
                    continue;

                entries.RemoveAt(i);
                GetDiffViewEntries(refactorDiffSet, differencesType).Add(entry);
            }
        }

        static void CreateEmptyRefactorGroups(
            DiffViewDifferencesSet result, int count)
        {
            for (int i = 0; i < count; ++i)
                result.RefactorGroups.Add(new RefactorDifferencesSet());
        }

        /// <summary>
        /// Maps each item ID to the set at the same index as its group. An item ID listed in two
        /// groups, or twice in one group, makes Dictionary.Add throw.
        /// </summary>
        static Dictionary<long, RefactorDifferencesSet> CreateItemIdRefactorDiffSetCache(
            List<RefactorGroup> refactorGroups,
            List<RefactorDifferencesSet> refactorDiffSets)
        {
            Dictionary<long, RefactorDifferencesSet> result =
                new Dictionary<long, RefactorDifferencesSet>();

            for (int i = 0; i < refactorGroups.Count; ++i)
            {
                foreach(long itemId in refactorGroups[i].ItemIds)
                    result.Add(itemId, refactorDiffSets[i]);
            }

            return result;
        }

        /// <summary>
        /// Returns the top-level list for a category; the five enum values never reach the default
        /// branch.
        /// </summary>
        static List<DiffViewEntry> GetDiffViewEntries(DiffViewDifferencesSet result,
            DiffViewDifferencesType diffViewDifferencesType)
        {
            switch (diffViewDifferencesType)
            {
                case DiffViewDifferencesType.Merged:
                    return result.Merged;
                case DiffViewDifferencesType.Changed:
                    return result.Changed;
                case DiffViewDifferencesType.Added:
                    return result.Added;
                case DiffViewDifferencesType.Moved:
                    return result.Moved;
                case DiffViewDifferencesType.Deleted:
                    return result.Deleted;
                default:
                    return null;
            }
        }

        /// <summary>
        /// Does the same selection on a group's set.
        /// </summary>
        static List<DiffViewEntry> GetDiffViewEntries(RefactorDifferencesSet result,
            DiffViewDifferencesType diffViewDifferencesType)
        {
            switch (diffViewDifferencesType)
            {
                case DiffViewDifferencesType.Merged:
                    return result.Merged;
                case DiffViewDifferencesType.Changed:
                    return result.Changed;
                case DiffViewDifferencesType.Added:
                    return result.Added;
                case DiffViewDifferencesType.Moved:
                    return result.Moved;
                case DiffViewDifferencesType.Deleted:
                    return result.Deleted;
                default:
                    return null;
            }
        }
    }
}
