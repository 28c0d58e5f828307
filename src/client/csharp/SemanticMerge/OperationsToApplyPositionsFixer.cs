/*
 * Shifts the positions of the source adds and moves to apply into the destination's numbering,
 * then orders the moves. NeedFixPositions decides whether any shift is needed. FixPositions builds
 * a ChangesPositionCalculator that groups source moves and deletes to apply, plus destination
 * adds, moves and deletes, by parent id, and counts how many of them precede a given position.
 * Each add's Position and each non-rename move's BasePosition and Position are then increased by
 * that count. Finally MovesToApply is sorted with MovesToApplyByPositionComparer.
 */
using System;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class OperationsToApplyPositionsFixer
    {
        internal OperationsToApplyPositionsFixer(
            SemanticMergeResult mergeResult, DiffResult dstDiffs)
        {
            mDstDiffs = dstDiffs;
            mMergeResult = mergeResult;
        }

        /// <summary>
        /// Returns false when there are no adds or moves to apply. It also returns false when there
        /// are no deletes to apply, no destination adds, moves or deletes, and no adds to apply.
        /// Otherwise it returns true. For example, two moves with no adds, no deletes and an
        /// unchanged destination give false, while the same with one destination add gives true.
        /// </summary>
        internal bool NeedFixPositions()
        {
            if (HasOperationsInvolvingChangesPositionOnSrc())
                return false;

            if (HasOperationsInvolvingChangesPositionOnDst() && mMergeResult.AddsToApply.Count == 0)
                return false;

            return true;
        }

        /// <summary>
        /// The calculator is built before any position changes, but its caches hold the same
        /// Difference objects that are being updated. A move adjusted earlier in the loop is
        /// therefore seen with its new positions by later calls.
        /// </summary>
        internal void FixPositions()
        {
            ChangesPositionCalculator changesPositionCalculator =
                new ChangesPositionCalculator(mMergeResult, mDstDiffs);

            foreach (Difference diffToFix in mMergeResult.AddsToApply)
            {
                diffToFix.Position += changesPositionCalculator.GetChangesPosition(
                    diffToFix, diffToFix.ParentId, diffToFix.Position);
            }

            foreach (Difference operation in mMergeResult.MovesToApply)
            {
                DiffMoved diffToFix = (DiffMoved)operation;

                // Renamed moves keep both of their positions unchanged.
                if (MovedTypesOperator.AreEquals(diffToFix.MovedType, MovedType.Renamed))
                    continue;

                diffToFix.BasePosition += changesPositionCalculator.GetChangesPosition(
                    diffToFix, diffToFix.BaseParentId, diffToFix.BasePosition);

                diffToFix.Position += changesPositionCalculator.GetChangesPosition(
                    diffToFix, diffToFix.ParentId, diffToFix.Position);
            }

            // The comparer records the current order of MovesToApply before sorting, and uses it
            // to order moves that sit under different parents.
            mMergeResult.MovesToApply.Sort(
                new MovesToApplyByPositionComparer(mMergeResult.MovesToApply));
        }

        private bool HasOperationsInvolvingChangesPositionOnSrc()
        {
            return mMergeResult.AddsToApply.Count == 0 && mMergeResult.MovesToApply.Count == 0;
        }

        private bool HasOperationsInvolvingChangesPositionOnDst()
        {
            return mMergeResult.DeletesToApply.Count == 0
                && mDstDiffs.Added.Count == 0
                && mDstDiffs.Moved.Count == 0
                && mDstDiffs.Deleted.Count == 0;
        }

        /// <summary>
        /// All four caches are filled in the constructor. Each maps a parent id to the differences
        /// that add or remove a child under that parent, in list order.
        /// </summary>
        class ChangesPositionCalculator
        {
            internal ChangesPositionCalculator(SemanticMergeResult mergeResult, DiffResult dstDiffs)
            {
                CalculateChangesPositionOnSrc(mergeResult);
                CalculateChangesPositionOnDst(dstDiffs);
            }

            /// <summary>
            /// Returns a delta, not a new position. Source deletes before position add one each,
            /// and source adds before it subtract one; position is moved by that amount. Then
            /// destination adds before it add one and destination deletes subtract one. For
            /// example, position 5 under parent P with source deletes at base positions 1 and 3
            /// gives a source total of 2 and a new position of 7. Destination adds at 2 and 4 count
            /// 2, so 4 is returned.
            /// </summary>
            internal int GetChangesPosition(Difference diffToFix, long parentId, long position)
            {
                int changesPositionForDeletedOnSrc = GetChangesPositionForDeleted(
                    mSrcDeletedPositionCache, diffToFix, parentId, position);

                int changesPositionForAddedOnSrc = GetChangesPositionForAddedOnSrc(
                    parentId, position);

                int totalChangesPositionOnSrc =
                    changesPositionForDeletedOnSrc - changesPositionForAddedOnSrc;

                position += totalChangesPositionOnSrc;

                int changesPositionForAddedOnDst = GetChangesPositionForAddedOnDst(
                    parentId, position);

                int changesPositionForDeletedOnDst = GetChangesPositionForDeleted(
                    mDstDeletedPositionCache, diffToFix, parentId, position);

                int totalChangesPositionOnDst =
                    changesPositionForAddedOnDst - changesPositionForDeletedOnDst;

                int totalChangesPosition =
                    totalChangesPositionOnSrc + totalChangesPositionOnDst;

                // Once the adjusted position is 0 or less, a negative delta is clamped to 0. For
                // example, an adjusted position of 0 with a total of -1 returns 0.
                return position <= 0 ? Math.Max(0, totalChangesPosition) : totalChangesPosition;
            }

            /// <summary>
            /// A move counts as an add under its new parent and as a delete under its base parent,
            /// and deletes to apply count as deletes. Adds to apply are not cached on the source
            /// side.
            /// </summary>
            private void CalculateChangesPositionOnSrc(SemanticMergeResult mergeResult)
            {
                mSrcAddedPositionCache = new Dictionary<long, List<Difference>>();
                mSrcDeletedPositionCache = new Dictionary<long, List<Difference>>();

                foreach (Difference operation in mergeResult.MovesToApply)
                {
                    DiffMoved diffMoved = (DiffMoved)operation;

                    FillPositionCache(mSrcAddedPositionCache, diffMoved, diffMoved.ParentId);
                    FillPositionCache(mSrcDeletedPositionCache, diffMoved, diffMoved.BaseParentId);
                }

                foreach (Difference diffDeleted in mergeResult.DeletesToApply)
                    FillPositionCache(mSrcDeletedPositionCache, diffDeleted, diffDeleted.ParentId);
            }

            /// <summary>
            /// Unlike the source side, the destination side also counts plain adds.
            /// </summary>
            private void CalculateChangesPositionOnDst(DiffResult dstDiffs)
            {
                mDstAddedPositionCache = new Dictionary<long, List<Difference>>();
                mDstDeletedPositionCache = new Dictionary<long, List<Difference>>();

                foreach (Difference diffAdded in dstDiffs.Added)
                    FillPositionCache(mDstAddedPositionCache, diffAdded, diffAdded.ParentId);

                foreach (DiffMoved diffMoved in dstDiffs.Moved)
                {
                    FillPositionCache(mDstAddedPositionCache, diffMoved, diffMoved.ParentId);
                    FillPositionCache(mDstDeletedPositionCache, diffMoved, diffMoved.BaseParentId);
                }

                foreach (Difference diffDeleted in dstDiffs.Deleted)
                    FillPositionCache(mDstDeletedPositionCache, diffDeleted, diffDeleted.ParentId);
            }

            /// <summary>
            /// Counts only additions strictly before position; an add at the same position does not
            /// count.
            /// </summary>
            private int GetChangesPositionForAddedOnSrc(long parentId, long position)
            {
                if (!mSrcAddedPositionCache.ContainsKey(parentId))
                    return 0;

                int changesPositionForAdded = 0;

                foreach (Difference added in mSrcAddedPositionCache[parentId])
                {
                    if (position > added.Position)
                        changesPositionForAdded++;
                }

                return changesPositionForAdded;
            }

            /// <summary>
            /// Each counted add lowers the threshold for the next one by one, so list order
            /// matters. Position 5 with adds at 4 and then 5 counts 2 (5&gt;4, then 5&gt;4), where
            /// a plain comparison would count 1.
            /// </summary>
            private int GetChangesPositionForAddedOnDst(long parentId, long position)
            {
                if (!mDstAddedPositionCache.ContainsKey(parentId))
                    return 0;

                int changesPositionForAdded = 0;

                foreach (Difference added in mDstAddedPositionCache[parentId])
                {
                    if (position > added.Position - changesPositionForAdded)
                        changesPositionForAdded++;
                }

                return changesPositionForAdded;
            }

            /// <summary>
            /// Counts deletions strictly before position. For moves it reads BasePosition, where
            /// they left from, and for deletes it reads Position. diffToFix itself is skipped by
            /// reference, so a move never counts its own departure.
            /// </summary>
            private static int GetChangesPositionForDeleted(
                Dictionary<long, List<Difference>> deletedPositionCache,
                Difference diffToFix,
                long parentId,
                long position)
            {
                if (!deletedPositionCache.ContainsKey(parentId))
                    return 0;

                int changesPositionForDeleted = 0;

                int deletedPosition = -1;
                foreach (Difference deleted in deletedPositionCache[parentId])
                {
                    if (diffToFix == deleted)
                        continue;

                    deletedPosition = (deleted is DiffMoved)
                        ? ((DiffMoved)deleted).BasePosition : deleted.Position;

                    if (position > deletedPosition)
                        changesPositionForDeleted++;
                }

                return changesPositionForDeleted;
            }

            /// <summary>
            /// Appends to the list for parentId and creates the list on first use, keeping
            /// insertion order.
            /// </summary>
            private static void FillPositionCache(
                Dictionary<long, List<Difference>> positionCache,
                Difference dstDiff, long parentId)
            {
                if (!positionCache.TryGetValue(parentId, out List<Difference> diffsByPosition))
                {
                    diffsByPosition = new List<Difference>();
                    positionCache[parentId] = diffsByPosition;
                }

                diffsByPosition.Add(dstDiff);
            }

            private Dictionary<long, List<Difference>> mDstAddedPositionCache;
            private Dictionary<long, List<Difference>> mDstDeletedPositionCache;

            private Dictionary<long, List<Difference>> mSrcAddedPositionCache;
            private Dictionary<long, List<Difference>> mSrcDeletedPositionCache;
        }

        /// <summary>
        /// Orders moves under one parent by declaration start, latest first. Moves under different
        /// parents are ordered by their index in the list given to the constructor. The
        /// constructor's Add throws if that list holds two equal differences.
        /// </summary>
        class MovesToApplyByPositionComparer : IComparer<Difference>
        {
            internal MovesToApplyByPositionComparer(List<Difference> differences)
            {
                foreach (Difference dif in differences)
                    mSortedByIndexDiffs.Add(dif, mSortedByIndexDiffs.Count);
            }

            public int Compare(
                Difference xDifference, Difference yDifference)
            {
                if (xDifference == null && yDifference == null) return 0;
                if (xDifference == null || yDifference == null) return 1;
                if (xDifference.Equals(yDifference)) return 0;

                if (xDifference.ParentId == yDifference.ParentId)
                    return CompareDeclarationPosition(
                        xDifference.Declaration, yDifference.Declaration);

                // Bug fix 0027060 Errors on CollectionInitializer with shared nodes
                // Since they do not share the same parent id, we can use normal positions to compare them
                // A difference could imply additional differences, for instance: a moved could imply
                // new container creations, this way we ensure that the movement is done when needed
                return CompareDifferencePosition(
                    xDifference, yDifference, mSortedByIndexDiffs);
            }

            /// <summary>
            /// Never returns 0. Equal start lines fall through to the column, and equal columns
            /// give -1.
            /// </summary>
            static int CompareDeclarationPosition(
                Declaration xDeclaration, Declaration yDeclaration)
            {
                if (xDeclaration.LocationSpan.StartLine < yDeclaration.LocationSpan.StartLine)
                    return 1;

                if (xDeclaration.LocationSpan.StartLine > yDeclaration.LocationSpan.StartLine)
                    return -1;

                return (xDeclaration.LocationSpan.StartColumn
                        < yDeclaration.LocationSpan.StartColumn) ? 1 : -1;
            }

            static int CompareDifferencePosition(
                Difference xDifference, Difference yDifference,
                Dictionary<Difference, int> sortedByIndexDiffs)
            {
                int xIndex = GetDiffSortIndex(xDifference, sortedByIndexDiffs);
                int yIndex = GetDiffSortIndex(yDifference, sortedByIndexDiffs);

                // Returns 1 when x came later and -1 otherwise. A difference missing from the map
                // gets index -1, so it is treated as earlier than any known one.
                return (xIndex > yIndex) ? 1 : -1;
            }

            static int GetDiffSortIndex(
                Difference difference, Dictionary<Difference, int> sortedByIndexDiffs)
            {
                if (sortedByIndexDiffs.TryGetValue(difference, out int index))
                    return index;

                return -1;
            }

            readonly Dictionary<Difference, int> mSortedByIndexDiffs = new Dictionary<Difference, int>();
        }

        readonly DiffResult mDstDiffs;
        readonly SemanticMergeResult mMergeResult;
    }
}
