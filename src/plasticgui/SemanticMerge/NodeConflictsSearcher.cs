/*
 * Pairs source and destination differences that touch the same declaration Id, both modified or
 * both moved, and records the pairs as conflicts in the shared SemanticMergeResult. FindConflicts
 * must run first, because it stores the two DiffResults that the private searches read. It handles
 * modified-modified pairs, then moved-moved pairs. Each paired list is then filtered: modified
 * pairs with equal declarations are discarded, and moved pairs are sorted into kept conflicts,
 * automatic conflicts, discarded moves or moves to apply. Whatever is left in each list goes to
 * AddConflicts under its category.
 */
using System.Collections.Generic;

namespace Codice.CM.SemanticMerge
{
    internal class NodeConflictsSearcher
    {
        internal NodeConflictsSearcher(SemanticMergeResult mergeResult)
        {
            mMergeResult = mergeResult;
        }

        internal void FindConflicts(DiffResult srcDiffs, DiffResult dstDiffs)
        {
            mSrcDiffs = srcDiffs;
            mDstDiffs = dstDiffs;
            FindModifiedModifiedConflicts();
            FindMovedMovedConflicts();
        }

        void FindModifiedModifiedConflicts()
        {
            List<Conflict> conflicts = GetConflicts<DiffChanged>(
                mSrcDiffs.Modified, mDstDiffs.Modified);

            FilterEqualModified(conflicts);
            mMergeResult.AddConflicts(conflicts, mMergeResult.ModifiedModified);
        }

        void FindMovedMovedConflicts()
        {
            List<Conflict> conflicts = GetConflicts<DiffMoved>(
                mSrcDiffs.Moved, mDstDiffs.Moved);

            FilterEqualMoved(conflicts);
            mMergeResult.AddConflicts(conflicts, mMergeResult.DivergentMoved);
        }

        /// <summary>
        /// Each source diff is matched with the first destination diff that has the same
        /// declaration Id, found by a linear scan. For example, source Ids {1,2} and destination
        /// Ids {2,3} give one conflict, for Id 2. Returns null rather than an empty list when
        /// either side is empty or nothing matches; the filters treat null as nothing to do.
        /// </summary>
        static List<Conflict> GetConflicts<T>(List<T> srcDiffs, List<T> dstDiffs)
            where T : DiffChanged
        {
            if (srcDiffs == null || srcDiffs.Count == 0
                || dstDiffs == null || dstDiffs.Count == 0)
                return null;

            List<Conflict> result = null;
            foreach (T diff in srcDiffs)
            {
                T dstDifference = GetSameNodeDifference(diff.Declaration.Id, dstDiffs);
                if (dstDifference == null)
                    continue;

                if (result == null)
                    result = new List<Conflict>();

                result.Add(CreateConflict(diff, dstDifference));
            }
            return result;
        }

        static T GetSameNodeDifference<T>(long declarationId, List<T> differences)
            where T : DiffChanged
        {
            if (differences == null || differences.Count == 0)
                return null;

            foreach (T difference in differences)
            {
                if (difference.Declaration.Id == declarationId)
                    return difference;
            }
            return null;
        }

        /// <summary>
        /// The loop runs over a copy because removing from conflictList while enumerating it would
        /// throw. The cast holds because CreateConflict builds a ModifiedModifiedConflict for every
        /// Changed source diff.
        /// </summary>
        void FilterEqualModified(List<Conflict> conflictList)
        {
            if (conflictList == null || conflictList.Count == 0)
                return;

            List<Conflict> aux = new List<Conflict>(conflictList);

            foreach (Conflict item in aux)
            {
                ModifiedModifiedConflict conflict = (ModifiedModifiedConflict)item;

                if (!DeclarationComparer.EqualsDeclaration(
                        conflict.SrcDiff.Declaration,
                        conflict.DstDiff.Declaration))
                {
                    continue;
                }

                // Only the source side is recorded as discarded, and the pair stops being a
                // conflict.
                mMergeResult.DiscardedModified.Add(conflict.SrcDiff);
                conflictList.Remove(conflict);
            }
        }

        /// <summary>
        /// The checks run in order, and the first one that matches decides what happens to the
        /// pair, so reordering them changes the outcome.
        /// </summary>
        void FilterEqualMoved(List<Conflict> conflictList)
        {
            if (conflictList == null || conflictList.Count == 0)
                return;

            List<Conflict> aux = new List<Conflict>(conflictList);

            foreach (Conflict item in aux)
            {
                DivergentMoveConflict conflict = (DivergentMoveConflict)item;

                // Parent-changed and renamed conflicts stay in the list unchanged as real
                // conflicts.
                if (conflict.IsParentChangedConflict)
                {
                    continue;
                }

                if (conflict.IsRenamedConflict)
                {
                    continue;
                }

                // Position-changed conflicts stay in the list but are marked automatic. When only
                // the source renamed, a rename-only move of the source is queued so that the name
                // change still gets applied.
                if (conflict.IsPositionChangedConflict)
                {
                    //A renamed all his hierarchy should be considered for the order (children)
                    //if only one is renamed, source (child) should not be discarded
                    if (MovedTypesOperator.ContainsAny(conflict.Src.MovedType, MovedType.Renamed)
                        && !MovedTypesOperator.ContainsAny(conflict.Dst.MovedType, MovedType.Renamed))
                    {
                        mMergeResult.MovesToApply.Add(CreateRenamedDifference(conflict.Src));
                    }
                    conflict.SetAutomatic();
                    continue;
                }

                // Identical moves on both sides: only the source diff is discarded and the pair is
                // no longer a conflict.
                if (conflict.Src.IsSameMoved(conflict.Dst))
                {
                    mMergeResult.AddDiscardedDifference(
                        conflict.SrcDiff, mMergeResult.DiscardedMoved);
                    conflictList.Remove(conflict);
                    continue;
                }

                // Moves that IsConflictedMoved reports as conflicting remain as conflicts.
                if (conflict.Src.IsConflictedMoved(conflict.Dst))
                    continue;

                // AreEquals needs exactly Renamed on one side, unlike the ContainsAny checks
                // elsewhere. In that case the whole source move is applied and the pair is
                // discarded.
                if (MovedTypesOperator.AreEquals(conflict.Src.MovedType, MovedType.Renamed)
                    || MovedTypesOperator.AreEquals(conflict.Dst.MovedType, MovedType.Renamed))
                {
                    mMergeResult.MovesToApply.Add(conflict.SrcDiff);
                    mMergeResult.AddDiscardedDifference(
                        conflict.SrcDiff, mMergeResult.DiscardedMoved);
                    conflictList.Remove(conflict);
                    continue;
                }

                // Any remaining pair is dropped as a conflict. If the source's flags include
                // Renamed among others, only its rename is queued; both diffs are then discarded.
                if (MovedTypesOperator.ContainsAny(conflict.Src.MovedType, MovedType.Renamed))
                {
                    mMergeResult.MovesToApply.Add(CreateRenamedDifference(conflict.Src));
                }

                mMergeResult.AddDiscardedDifference(
                    conflict.SrcDiff, mMergeResult.DiscardedMoved);
                mMergeResult.AddDiscardedDifference(
                    conflict.DstDiff, mMergeResult.DiscardedMoved);
                conflictList.Remove(conflict);
            }
        }

        /// <summary>
        /// Both the new and the base parent and position are set to the diff's current ParentId and
        /// Position, so the result describes a rename without a change of location.
        /// </summary>
        static DiffMoved CreateRenamedDifference(DiffMoved diffMoved)
        {
            return new DiffMoved(
                MovedType.Renamed, diffMoved.Declaration, diffMoved.ParentId,
                diffMoved.Position, DifferenceType.Moved,
                diffMoved.BaseDeclaration, diffMoved.ParentId, diffMoved.Position);
        }

        /// <summary>
        /// The conflict type follows the source diff: Changed gives a ModifiedModifiedConflict, and
        /// anything else is cast with as to DiffMoved for a DivergentMoveConflict.
        /// </summary>
        static Conflict CreateConflict(Difference srcDiff, Difference dstDiff)
        {
            if (srcDiff.Type == DifferenceType.Changed)
                return new ModifiedModifiedConflict(srcDiff, dstDiff);

            return new DivergentMoveConflict(
                srcDiff as DiffMoved, dstDiff as DiffMoved);
        }

        readonly SemanticMergeResult mMergeResult;

        /// <summary>
        /// Set on each FindConflicts call and read by the two Find methods that follow it.
        /// </summary>
        DiffResult mSrcDiffs;
        DiffResult mDstDiffs;
    }
}
