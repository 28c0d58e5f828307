/*
 * Counts the modified/modified conflicts of a semantic merge that pass
 * IsDetectedByStandardMergeTool. A conflict passes when neither side's difference is multi-file
 * and no move in MovesToApply or MovesApplied that changes position or parent refers to the
 * declaration id of the conflict's source difference.
 */
using System;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public static class StandardMergeConflictsCalculator
    {
        public static int DetectedConflictsByStandardMergeTool(SemanticMergeResult mergeResult)
        {
            int conflictsDetected = 0;

            foreach (ModifiedModifiedConflict conflict in mergeResult.ModifiedModified)
            {
                if (IsDetectedByStandardMergeTool(mergeResult, conflict))
                    conflictsDetected++;
            }

            return conflictsDetected;
        }

        public static bool IsDetectedByStandardMergeTool(
            SemanticMergeResult mergeResult, ModifiedModifiedConflict conflict)
        {
            // A conflict on either side's multi-file difference is never counted.
            if (conflict.IsSrcDiffMultiFile() || conflict.IsDstDiffMultiFile())
                return false;

            return IsDetectedByStandardMergeTool(
                mergeResult.MovesToApply, conflict) &&
                IsDetectedByStandardMergeTool(mergeResult.MovesApplied, conflict);
        }

        /// <summary>
        /// Each entry is read as a DiffMoved. Moves whose MovedType has neither PositionChanged nor
        /// ParentChanged, such as a rename alone, do not exclude the conflict.
        /// </summary>
        static bool IsDetectedByStandardMergeTool(
            List<Difference> movesList, ModifiedModifiedConflict conflict)
        {
            foreach (Difference operation in movesList)
            {
                DiffMoved moveOperationApplied =
                    operation as DiffMoved;

                if (!MovedTypesOperator.ContainsAny(
                    moveOperationApplied.MovedType,
                    MovedType.PositionChanged | MovedType.ParentChanged))
                    continue;

                // Only the source side's declaration id is compared with the moved declaration.
                if (conflict.SrcDiff.Declaration.Id == moveOperationApplied.Declaration.Id)
                    return false;
            }

            return true;
        }
    }
}
