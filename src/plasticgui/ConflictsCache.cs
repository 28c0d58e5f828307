/*
 * Groups conflicts into lists keyed by declaration id, adding to a dictionary the caller owns and
 * never clearing it. Build files each conflict under its source declaration, and also under its
 * destination declaration when the two differ, so one conflict object can sit in two lists.
 * BuildBySrcDeclaration uses the source id only, so each conflict appears exactly once.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class ConflictsByIdCacheBuilder
    {
        public static void Build(Dictionary<long, List<Conflict>> conflictsCache, List<Conflict> conflicts)
        {
            foreach (Conflict conflict in conflicts)
            {
                AddConflictForDeclaration(conflictsCache, conflict, conflict.SrcDiff.Declaration.Id);

                // When source and destination share a declaration, a second add would list the
                // same conflict twice under one id.
                if (!conflict.AffectsToDifferentDeclarations())
                    continue;

                AddConflictForDeclaration(conflictsCache, conflict, conflict.DstDiff.Declaration.Id);
            }
        }

        /// <summary>
        /// Groups the conflicts only by their source declaration.
        /// </summary>
        internal static void BuildBySrcDeclaration(
            Dictionary<long, List<Conflict>> conflictsCache,
            List<Conflict> conflicts)
        {
            foreach (Conflict conflict in conflicts)
            {
                AddConflictForDeclaration(conflictsCache, conflict, conflict.SrcDiff.Declaration.Id);
            }
        }

        /// <summary>
        /// A single TryGetValue either finds the existing list to append to or falls through to
        /// create one, so ids already in the cache keep their earlier entries and the new conflict
        /// goes at the end.
        /// </summary>
        static void AddConflictForDeclaration(
            Dictionary<long, List<Conflict>> conflictsCache, Conflict conflict, long declarationId)
        {
            List<Conflict> conflictList;

            if (conflictsCache.TryGetValue(declarationId, out conflictList))
            {
                conflictList.Add(conflict);
                return;
            }

            conflictList = new List<Conflict>();
            conflictList.Add(conflict);
            conflictsCache.Add(declarationId, conflictList);
        }
    }
}
