/*
 * Filters and splits semantic differences and conflicts, mostly by matching declaration ids, to
 * sort them into groups such as top-level added, renamed-only moves and modified without moved.
 * Each method builds new lists with FindAll and leaves its input lists unchanged.
 */
using System.Collections.Generic;

using Codice.CM.SemanticMerge;

namespace XDiffGui.Semantic
{
    public static class SemanticDiffCalculatorHelper
    {
        public static bool ContainsDifferenceForDeclaration<T>(
            this List<T> differences, long declarationId) where T : Difference
        {
            // True when any difference in the list has a declaration with this id.
            return differences.Exists(d => d.Declaration.Id == declarationId);
        }

        public static List<Difference> GetContainedDifferences(
            List<Difference> candidates, List<Difference> differences)
        {
            // Uses Contains, so membership follows Difference equality, and each candidate costs a
            // scan of differences.
            return candidates.FindAll(differences.Contains);
        }

        public static List<Difference> GetTopLevelAdded(List<Difference> added)
        {
            // An added difference stays when no added difference has its parent as declaration: of
            // an added class and an added method inside it, only the class stays.
            return added.FindAll(d => !ContainsDifferenceForDeclaration(added, d.ParentId));
        }

        public static void GetInsideOutsideFileDifferences<T>(
            List<T> differences, out List<T> insideFile, out List<T> outsideFile) where T : DiffChanged
        {
            // Two passes split the list, so each element lands in exactly one of the two outputs.
            insideFile = differences.FindAll(d => !d.IsMultiFile());
            outsideFile = differences.FindAll(d => d.IsMultiFile());
        }

        public static List<DiffChanged> GetModifiedWithoutMoved(
            List<DiffChanged> modified, List<DiffMoved> moved)
        {
            // Drops modified entries whose declaration id also appears among the moved ones.
            return modified.FindAll(d => !ContainsDifferenceForDeclaration(moved, d.Declaration.Id));
        }

        public static List<DiffMoved> GetMovedWithoutOnlyRenamed(List<DiffMoved> moved)
        {
            // Keeps moves of every kind except Renamed.
            return moved.FindAll(d => d.MovedType != MovedType.Renamed);
        }

        public static List<DiffChanged> GetOnlyRenamed(List<DiffMoved> moved)
        {
            return moved.FindAll(d => d.MovedType == MovedType.Renamed).ConvertAll(d => (DiffChanged)d);
        }

        public static List<Conflict> GetRenamedRenamedConflicts(List<Conflict> divergentMoved)
        {
            return divergentMoved.FindAll(c => c is DivergentMoveConflict && ((DivergentMoveConflict)c).IsRenamedConflict);
        }

        public static List<Conflict> GetModifiedModifiedWithoutRenamedRenamed(
            List<Conflict> modifiedModified, List<Conflict> renamedRenamed)
        {
            // Removes modified-modified conflicts whose source declaration id matches a
            // renamed-renamed one: ids 3 and 5 against renamed 5 keep only 3.
            return modifiedModified.FindAll(
                c => !renamedRenamed.Exists(r => r.GetSrcDeclarationId() == c.GetSrcDeclarationId()));
        }
    }
}
