/*
 * Turns conflicts and two difference lists, to apply and applied, into one ConflictContainer per
 * source declaration, sorted by location. CalculateInfo clears and refills three id-keyed caches
 * on each call, so one builder can be reused, though the caches are shared state between steps.
 * Groups whose conflicts are all resolved lose their automatic conflicts and vanish if nothing
 * remains. Each surviving group then gets a header, a copy of its conflicts and copies of its
 * differences, minus those that match a conflict's source or destination diff by type.
 */
using System;
using System.Collections.Generic;

using XDiffGui.Semantic;

using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public class ConflictContainerBuilder
    {
        public ConflictContainerBuilder(IHeaderPrinter headerPrinter)
        {
            mHeaderPrinter = headerPrinter;

            mGroupedByIdConflicts = new Dictionary<long, List<Conflict>>();
            mGroupedByIdDiffsToApply = new Dictionary<long, List<Difference>>();
            mGroupedByIdDiffsApplied = new Dictionary<long, List<Difference>>();
        }

        public List<ConflictContainer> CalculateInfo(
            List<Conflict> conflicts,
            List<Difference> operationsToApply,
            List<Difference> operationsApplied)
        {
            mGroupedByIdConflicts.Clear();
            mGroupedByIdDiffsToApply.Clear();
            mGroupedByIdDiffsApplied.Clear();

            // Grouping uses only the source declaration, so a conflict spanning two declarations
            // yields one container, whose header then names both.
            ConflictsByIdCacheBuilder.BuildBySrcDeclaration(mGroupedByIdConflicts, conflicts);
            DifferencesByIdCacheBuilder.Build(mGroupedByIdDiffsToApply, operationsToApply);
            DifferencesByIdCacheBuilder.Build(mGroupedByIdDiffsApplied, operationsApplied);

            RemoveAutomaticConflictsFromSolvedConflicts();
            return GetConflictContainers();
        }

        /// <summary>
        /// Keys left here always have at least one conflict, which GetHeader and the comparer rely
        /// on when they read index 0.
        /// </summary>
        List<ConflictContainer> GetConflictContainers()
        {
            List<ConflictContainer> conflictContainers =
                new List<ConflictContainer>(mGroupedByIdConflicts.Keys.Count);

            foreach (long declarationId in mGroupedByIdConflicts.Keys)
            {
                string header = GetHeader(declarationId);
                List<Conflict> conflictList = GetConflictList(declarationId);
                List<Difference> operationsToDoList = GetDifferenceList(
                    declarationId, mGroupedByIdDiffsToApply);
                List<Difference> operationsDoneList = GetDifferenceList(
                    declarationId, mGroupedByIdDiffsApplied);

                // Matching diffs are removed from the copies, so the caches keep their full lists.
                RemoveConflictsDifferences(operationsToDoList, conflictList);
                RemoveConflictsDifferences(operationsDoneList, conflictList);

                ConflictContainer conflictContainer = new ConflictContainer(
                    header,
                    conflictList,
                    operationsToDoList,
                    operationsDoneList);

                conflictContainers.Add(conflictContainer);
            }

            conflictContainers.Sort(new ConflictContainerByLocationComparer());
            return conflictContainers;
        }

        /// <summary>
        /// Ids are collected and removed after the loop, because removing dictionary keys while
        /// enumerating them throws.
        /// </summary>
        void RemoveAutomaticConflictsFromSolvedConflicts()
        {
            List<long> declarationIdsToRemove = new List<long>();

            foreach (long declarationId in mGroupedByIdConflicts.Keys)
            {
                List<Conflict> conflictList = mGroupedByIdConflicts[declarationId];

                // A lone conflict is kept even when resolved and automatic, so a declaration with
                // one conflict always keeps its container.
                if (conflictList.Count == 1)
                    continue;

                if (AreUnsolvedConflicts(conflictList))
                    continue;

                // Example: [resolved automatic, resolved manual] becomes [resolved manual]. If
                // both were automatic, the list empties and the id is dropped.
                RemoveAutomaticConflict(conflictList);

                if (conflictList.Count == 0)
                    declarationIdsToRemove.Add(declarationId);
            }

            foreach(long declarationId in declarationIdsToRemove)
                mGroupedByIdConflicts.Remove(declarationId);
        }

        void RemoveAutomaticConflict(List<Conflict> conflictList)
        {
            // Iterating backwards keeps the remaining indexes valid as items are removed.
            for (int i = conflictList.Count - 1; i >= 0; i--)
            {
                if (conflictList[i].IsAutomatic())
                {
                    conflictList.RemoveAt(i);
                }
            }
        }

        bool AreUnsolvedConflicts(List<Conflict> conflictList)
        {
            foreach (Conflict conflict in conflictList)
            {
                if (!conflict.IsResolved())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Each conflict removes at most two entries, one matching its SrcDiff type and one its
        /// DstDiff type.
        /// </summary>
        void RemoveConflictsDifferences(
            List<Difference> differences,
            List<Conflict> conflictList)
        {
            if (differences.Count == 0)
                return;

            foreach (Conflict conflict in conflictList)
            {
                RemoveSameTypeDiff(differences, conflict.SrcDiff);
                RemoveSameTypeDiff(differences, conflict.DstDiff);
            }
        }

        void RemoveSameTypeDiff(List<Difference> differences, Difference diff)
        {
            if (differences.Count == 0)
                return;

            // Only the first entry of a matching type is removed. The immediate return also avoids
            // continuing a foreach over a modified list, which would throw. Example: [Changed,
            // Changed, Moved] with both diffs Changed becomes [Moved].
            foreach (Difference difference in differences)
            {
                if (!difference.Type.Equals(diff.Type))
                    continue;

                differences.Remove(difference);
                return;
            }
        }

        /// <summary>
        /// Uses the group's first conflict and resolves declarations from the base code side. Two
        /// different declarations, outside evil twins, print as "source / destination", and
        /// everything else prints the destination alone.
        /// </summary>
        string GetHeader(long declarationId)
        {
            Conflict conflict = mGroupedByIdConflicts[declarationId][0];
            Declaration dstDeclaration = DeclarationFromCodeTypeResolver.GetDeclaration(
                conflict.DstDiff, SourceCodeType.Base);

            if (!(conflict is EvilTwinConflict) && conflict.AffectsToDifferentDeclarations())
            {
                Declaration srcDeclaration =
                    DeclarationFromCodeTypeResolver.GetDeclaration(
                        conflict.SrcDiff, SourceCodeType.Base);

                return string.Format("{0} / {1}",
                    mHeaderPrinter.Print(srcDeclaration),
                    mHeaderPrinter.Print(dstDeclaration));
            }

            return mHeaderPrinter.Print(dstDeclaration);
        }

        /// <summary>
        /// Returns a copy, so edits to the container's list cannot reach the cache.
        /// </summary>
        List<Conflict> GetConflictList(long declarationId)
        {
            List<Conflict> retList = new List<Conflict>();

            foreach (Conflict conflict in mGroupedByIdConflicts[declarationId])
            {
                retList.Add(conflict);
            }

            return retList;
        }

        List<Difference> GetDifferenceList(
            long declarationId, Dictionary<long, List<Difference>> differencesCache)
        {
            List<Difference> retList = new List<Difference>();

            // A declaration with no differences gets an empty list, not null.
            if (!differencesCache.ContainsKey(declarationId))
                return retList;

            foreach (Difference conflict in differencesCache[declarationId])
            {
                retList.Add(conflict);
            }

            return retList;
        }

        IHeaderPrinter mHeaderPrinter;
        Dictionary<long, List<Conflict>> mGroupedByIdConflicts;
        Dictionary<long, List<Difference>> mGroupedByIdDiffsToApply;
        Dictionary<long, List<Difference>> mGroupedByIdDiffsApplied;
    }

    class ConflictContainerByLocationComparer : IComparer<ConflictContainer>
    {
        DifferencesByLocationComparer mDifferencesComparer =
            new DifferencesByLocationComparer();

        /// <summary>
        /// Two nulls tie, and a single null returns 1 whichever side it is on. Otherwise order
        /// follows the location of each container's first conflict's destination diff.
        /// </summary>
        public int Compare(ConflictContainer xConflictContainer, ConflictContainer yConflictContainer)
        {
            if (xConflictContainer == null && yConflictContainer == null)
                return 0;

            if (xConflictContainer == null || yConflictContainer == null)
                return 1;

            if (xConflictContainer.Equals(yConflictContainer))
                return 0;

            return mDifferencesComparer.Compare(
                xConflictContainer.ConflictList[0].DstDiff,
                yConflictContainer.ConflictList[0].DstDiff);
        }
    }
}
