/*
 * Decides which actions the UI offers for a difference. Changed differences offer Diff;
 * GetActionsWithMatchUnmatch then adds Match or Unmatch, unless the difference belongs to a file
 * declaration or already appears in a solved conflict on the same side.
 */
using System.Collections.Generic;
using Codice.CM.SemanticMerge;
using Codice.Tree;

namespace Codice.CM.SemanticMerge.Gui.Model
{
    public static class DifferenceActionResolver
    {
        /// <summary>
        /// A null difference gives an empty list, never null.
        /// </summary>
        public static IList<DifferenceAction> GetActionsForConflict(Difference diff, DiffContainerType diffContainerDiffType)
        {
            IList<DifferenceAction> actions = new List<DifferenceAction>();

            if (diff == null)
                return actions;

            switch (diff.Type)
            {
                case DifferenceType.Changed:
                    {
                        actions.Add(DifferenceAction.Diff);
                        return actions;
                    }
            }

            return actions;
        }

        public static IList<DifferenceAction> GetActionsWithMatchUnmatch(
            Difference diff,
            DiffContainerType diffContainerType,
            IList<Conflict> solvedConflicts,
            bool hasAdded,
            bool hasDeleted)
        {
            if (diff == null)
                return new List<DifferenceAction>();

            IList<DifferenceAction> actions = GetActionsForConflict(
                diff, diffContainerType);

            // File declarations get only the base actions, never Match or Unmatch.
            if (FileDeclaration.IsFileDeclaration(diff.Declaration))
                return actions;

            bool hasMatched = IsDifferenceInvolvedInSolvedConflict(
                diff, diffContainerType, solvedConflicts);

            if (hasMatched)
                return actions;

            // Added offers Unmatch only when a deleted difference exists, and Deleted only when an
            // added one exists; Moved and Changed always offer Match, so an unmatched changed
            // difference ends with Diff then Match.
            switch (diff.Type)
            {
                case DifferenceType.Added:
                    if (hasDeleted)
                        actions.Add(DifferenceAction.Unmatch);
                    return actions;
                case DifferenceType.Moved:
                    actions.Add(DifferenceAction.Match);
                    return actions;
                case DifferenceType.Changed:
                    actions.Add(DifferenceAction.Match);
                    return actions;
                case DifferenceType.Deleted:
                    if (hasAdded)
                        actions.Add(DifferenceAction.Unmatch);
                    return actions;
            }

            return actions;
        }

        static bool IsDifferenceInvolvedInSolvedConflict(
            Difference diff,
            DiffContainerType diffContainerType,
            IList<Conflict> solvedConflicts)
        {
            Difference difference = null;

            foreach (Conflict conflict in solvedConflicts)
            {
                // The side compared depends on the container: source containers check each
                // conflict's source difference, otherwise the destination one is checked.
                difference = diffContainerType == DiffContainerType.Source ?
                    conflict.SrcDiff :
                    conflict.DstDiff;

                if (Conflict.Equals(diff, difference))
                    return true;
            }

            return false;
        }
    }
}
