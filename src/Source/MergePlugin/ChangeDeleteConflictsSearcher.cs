/*
 * Detects source-side changes that fall inside subtrees the destination deleted, and records the
 * resulting conflicts, warnings and discards in a shared SemanticMergeResult. FindChangesOnDelete
 * first indexes the destination's deleted and moved diffs by declaration id and builds a parent
 * cache over the source tree. It then passes the added, deleted, modified and moved source diffs
 * through separate passes. Each pass finds the delete diff of the root of the enclosing
 * destination deletion. bSrcDstWay decides which result list receives the pair and whether the
 * source-side diff goes first or second.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    // Finds conflicts between changes made on one side and subtrees deleted on the other side.
    internal class ChangeDeleteConflictsSearcher
    {
        /// <summary>
        /// The result object is kept for the searcher's lifetime, so every call to
        /// FindChangesOnDelete adds to the same lists.
        /// </summary>
        internal ChangeDeleteConflictsSearcher(SemanticMergeResult mergeResult)
        {
            mMergeResult = mergeResult;
        }

        //Search changes in the source tree (srcDiffs) on subtrees 
        //which were deleted in the destination tree (dstDiffs) 
        internal void FindChangesOnDelete(
            DiffResult srcDiffs,
            DiffResult dstDiffs,
            TreeNode srcTree,
            TreeNode dstTree,
            bool bSrcDstWay)
        {
            // With no destination deletions no source change can collide with one, so the
            // per-search state is not even built.
            if (dstDiffs.Deleted == null)
                return;

            if (dstDiffs.Deleted.Count == 0)
                return;

            // Initialization must come first because every pass reads the dictionaries and parent
            // cache it builds. The moved pass runs last, and only it adds move-source conflicts,
            // so IsUnderSourceMove finds nothing during the three earlier passes of a search.
            InitializeSearcher(dstDiffs, srcTree, bSrcDstWay);
            FindConflictsForAdded(srcDiffs.Added);
            FindConflictsForDeleted(srcDiffs.Deleted);
            FindConflictsForModified(srcDiffs.Modified);
            FindConflictsForMoved(srcDiffs.Moved);
        }

        /// <summary>
        /// Resets all per-search state. An id repeated in a destination list keeps the last diff
        /// seen. mSourceMoveConflicts starts empty, so conflicts from an earlier search never
        /// filter this one.
        /// </summary>
        void InitializeSearcher(DiffResult dstDiffs, TreeNode srcTree, bool bSrcDstWay)
        {
            mDstDiffs = dstDiffs;
            mbSrcDstWay = bSrcDstWay;
            mSrcParentNodeCache = new ParentNodeCache(srcTree);

            mDstDeleted = new Dictionary<long, Difference>();
            foreach (Difference diff in dstDiffs.Deleted)
            {
                mDstDeleted[diff.Declaration.Id] = diff;
            }

            mDstMoved = new Dictionary<long, DiffMoved>();
            foreach (DiffMoved diff in dstDiffs.Moved)
            {
                mDstMoved[diff.Declaration.Id] = diff;
            }

            mSourceMoveConflicts = new Dictionary<long, MoveSourceDeleteConflict>();
        }

        /// <summary>
        /// An addition conflicts when it or a source-side ancestor is deleted on the destination,
        /// unless the path leaves that ancestor through a destination move (see IsUnderDelete). The
        /// conflict carries the delete diff of the root of the deleted subtree, not of the nearest
        /// deleted ancestor.
        /// </summary>
        void FindConflictsForAdded(List<Difference> addedList)
        {
            if (addedList == null || addedList.Count == 0)
                return;

            foreach (Difference added in addedList)
            {
                long deletedId;
                if (!IsUnderDelete(added.Declaration.Id, out deletedId))
                    continue;

                if (IsUnderSourceMove(deletedId))
                    continue;

                Difference deleteDiff = GetDeleteDiff(deletedId);

                // if it's src-dst then source is the added, otherwise it is the DELETION
                if (mbSrcDstWay)
                {
                    mMergeResult.AddConflict(new ChangeDeleteConflict(
                            added, deleteDiff),
                        mMergeResult.AddedDeleted);
                }
                else
                    mMergeResult.AddConflict(new ChangeDeleteConflict(
                        deleteDiff, added),
                        mMergeResult.DeletedAdded);
            }
        }

        /// <summary>
        /// Declarations deleted on both sides either collapse into one DiscardedDeleted entry, when
        /// the destination's root delete is this same declaration, or raise a DeleteDeleteWarning
        /// when that root is a different declaration.
        /// </summary>
        void FindConflictsForDeleted(List<Difference> deletedList)
        {
            if (deletedList == null || deletedList.Count == 0)
                return;

            foreach (Difference deleted in deletedList)
            {
                Difference deleteDiff = GetDeleteDiff(deleted);
                if (deleteDiff == null)
                    continue;

                // if both were deleted in both directions we remove it
                // from discarded and only add the entry once
                if (deleted.Declaration.Id == deleteDiff.Declaration.Id)
                {
                    // GetDiscardedDeleted stops at the first entry with this id, so this
                    // remove-then-add swaps that entry for the destination's delete diff.
                    Difference discardedDeleted = GetDiscardedDeleted(deleteDiff);

                    if (discardedDeleted != null)
                        mMergeResult.DiscardedDeleted.Remove(discardedDeleted);

                    mMergeResult.DiscardedDeleted.Add(deleteDiff);
                    continue;
                }

                // if src-dst then deleted is the source and we generate a DeleteDeleted
                // warning for the user to act on
                if (mbSrcDstWay)
                {
                    mMergeResult.DeletedDeletedWarning.Add(new DeleteDeleteWarning(deleted, deleteDiff));
                    continue;
                }

                // dstSrc we apply the deleteDiff and again generate
                // a warning for the user to act on
                mMergeResult.DeletesToApply.Add(deleteDiff);
                mMergeResult.DeletedDeletedWarning.Add(
                    new DeleteDeleteWarning(deleteDiff, deleted));
            }
        }

        /// <summary>
        /// A modification is reported only when mDstDiffs.IsDeleted reports the modified
        /// declaration's own id; GetDeleteDiff returns null otherwise.
        /// </summary>
        void FindConflictsForModified(List<DiffChanged> modifiedList)
        {
            if (modifiedList == null || modifiedList.Count == 0)
                return;

            foreach (Difference modified in modifiedList)
            {
                Difference deleteDiff = GetDeleteDiff(modified);
                if (deleteDiff == null)
                    continue;

                // if it's src-dst then source is the modified, otherwise it is the DELETION
                if (mbSrcDstWay)
                {
                    mMergeResult.AddConflict(
                        new ChangeDeleteConflict(modified, deleteDiff),
                        mMergeResult.ModifiedDeleted);
                }
                else
                    mMergeResult.AddConflict(
                        new ChangeDeleteConflict(deleteDiff, modified),
                        mMergeResult.DeletedModified);
            }
        }

        /// <summary>
        /// A move under a deleted old parent is filed as a MoveSourceDeleteConflict inside
        /// GetDeleteDiffForMoved, which then returns null, so no ChangeDeleteConflict is added for
        /// it here.
        /// </summary>
        void FindConflictsForMoved(List<DiffMoved> movedList)
        {
            if (movedList == null || movedList.Count == 0)
                return;

            foreach (DiffMoved moved in movedList)
            {
                Difference deleteDiff = GetDeleteDiffForMoved(moved);
                if (deleteDiff == null)
                    continue;

                // if it's src-dst then source is the moved, otherwise it is the DELETION
                if (mbSrcDstWay)
                {
                    mMergeResult.AddConflict(
                        new ChangeDeleteConflict(moved, deleteDiff),
                        mMergeResult.MovedDeleted);
                }
                else
                    mMergeResult.AddConflict(
                        new ChangeDeleteConflict(deleteDiff, moved),
                        mMergeResult.DeletedMoved);
            }
        }

        /// <summary>
        /// The conflict is keyed by the moved declaration's id, so later moves whose deleted
        /// ancestor has that id are dropped by IsUnderSourceMove. A second call for the same id
        /// overwrites the dictionary entry.
        /// </summary>
        void CreateMoveSourceOnDeleteConflict(DiffMoved moved, Difference deleted)
        {
            MoveSourceDeleteConflict conflict;
            if (mbSrcDstWay)
            {
                conflict = new MoveSourceDeleteConflict(moved, deleted);
                mMergeResult.AddConflict(conflict, mMergeResult.MovedSourceDeleted);
            }
            else
            {
                conflict = new MoveSourceDeleteConflict(deleted, moved);
                mMergeResult.AddConflict(conflict, mMergeResult.DeletedMovedSource);
            }

            mSourceMoveConflicts[moved.Declaration.Id] = conflict;
        }

        // Returns the difference (in the destination) for an identifier
        // if it was deleted. Otherwise it returns a null value.
        Difference GetDeleteDiff(Difference modified)
        {
            // Once this check passes, IsUnderDelete stops on its first step with deletedId equal
            // to the declaration's own id. The result is then the root delete diff for that id, or
            // null when the root is not in the destination Deleted list or is a recorded
            // move-source id.
            if (!mDstDiffs.IsDeleted(modified.Declaration.Id))
                return null;

            long deletedId;
            if (!IsUnderDelete(modified.Declaration.Id, out deletedId))
                return null;

            if (IsUnderSourceMove(deletedId))
                return null;

            return GetDeleteDiff(deletedId);
        }

        /// <summary>
        /// Three outcomes, tried in order, for a source move of method 30 with BaseParentId 20 and
        /// ParentId 25. If 30 is itself in the destination Deleted list, its root delete is
        /// returned. If 30 and 25 both lie under a destination delete, that root delete is returned
        /// unless the deleted id is a recorded move-source id. Otherwise, if 20 lies under a
        /// delete, a MoveSourceDeleteConflict is recorded and null is returned.
        /// </summary>
        Difference GetDeleteDiffForMoved(DiffMoved moved)
        {
            if (IsMoveDirectlyDeleted(moved))
                return GetDeleteDiff(moved.Declaration.Id);

            long deletedId;

            bool isUnderDelete = IsUnderDelete(moved.Declaration.Id, out deletedId);
            bool isParentUnderDelete = IsUnderDelete(moved.ParentId);

            if (isUnderDelete && isParentUnderDelete)
            {
                if (IsUnderSourceMove(deletedId))
                    return null;

                return GetDeleteDiff(deletedId);
            }

            if (!IsUnderDelete(moved.BaseParentId, out deletedId))
                return null;

            // A move also made on the destination is dropped without any conflict.
            if (IsDiscardableBecauseItWasMovedOnDst(moved))
            {
                return null;
            }

            CreateMoveSourceOnDeleteConflict(moved, GetDeleteDiff(deletedId));
            return null;
        }

        /// <summary>
        /// Maps any deleted id to the root of its deleted subtree through mDstDiffs, then looks
        /// that root up among the indexed destination deletions. Returns null when the root is not
        /// there.
        /// </summary>
        Difference GetDeleteDiff(
            long declarationId)
        {
            long rootOfDeletedTreeId =
                mDstDiffs.GetRootOfDeleted(declarationId);

            return DoGetDeleteDiff(rootOfDeletedTreeId);
        }

        Difference DoGetDeleteDiff(
            long declarationId)
        {
            Difference diff;

            mDstDeleted.TryGetValue(declarationId, out diff);
            return diff;
        }

        bool IsUnderDelete(long declaration)
        {
            long deletedId;

            return IsUnderDelete(declaration, out deletedId);
        }

        //Indicates whether the declaration or one of its ancestors was deleted
        bool IsUnderDelete(long declarationId, out long deletedId)
        {
            // Walks up the source tree from the declaration; -1 marks both "no child yet" and the
            // end of the chain. A hit on the declaration itself counts at once. A hit on an
            // ancestor counts only if the child just below it was not moved on the destination.
            // Example: method 30 in class 20 in namespace 10, with 10 deleted. The walk hits 10
            // with childId 20 and returns false if 20 is in mDstMoved. deletedId keeps 10 even
            // then.
            long childId = -1;
            while (declarationId != -1L)
            {
                if (mDstDiffs.IsDeleted(declarationId))
                {
                    deletedId = declarationId;
                    if (childId == -1L)
                    {
                        return true;
                    }
                    return !IsOutsideDelete(childId);
                }

                childId = declarationId;
                declarationId = mSrcParentNodeCache.GetParentId(childId);
            }

            deletedId = -1;
            return false;
        }

        bool IsOutsideDelete(long declarationId)
        {
            DiffMoved movedDiff = null;
            if (!mDstMoved.TryGetValue(declarationId, out movedDiff))
                return false;

            return true;
        }

        /// <summary>
        /// Checks the indexed Deleted list directly, without the ancestor walk or the root lookup.
        /// </summary>
        bool IsMoveDirectlyDeleted(DiffMoved move)
        {
            return DoGetDeleteDiff(move.Declaration.Id) != null;
        }

        bool IsDiscardableBecauseItWasMovedOnDst(DiffMoved srcMove)
        {
            return mDstMoved.ContainsKey(srcMove.Declaration.Id);
        }

        /// <summary>
        /// Keys are ids of moved declarations, while callers pass a deleted ancestor's id. This
        /// matches only when that ancestor is itself a move already filed as a move-source
        /// conflict.
        /// </summary>
        bool IsUnderSourceMove(long declarationId)
        {
            return mSourceMoveConflicts.ContainsKey(declarationId);
        }

        Difference GetDiscardedDeleted(Difference deleted)
        {
            foreach (Difference discardedDeleted in mMergeResult.DiscardedDeleted)
            {
                if (discardedDeleted.Declaration.Id == deleted.Declaration.Id)
                    return discardedDeleted;
            }
            return null;
        }

        /// <summary>
        /// Kept across searches; every conflict, warning and discard lands in its lists.
        /// </summary>
        SemanticMergeResult mMergeResult;

        //These fields are intended to be initialized for each search process
        DiffResult mDstDiffs;
        bool mbSrcDstWay;
        ParentNodeCache mSrcParentNodeCache;
        /// <summary>
        /// Destination deletions and moves keyed by declaration id, rebuilt on each search.
        /// </summary>
        Dictionary<long, Difference> mDstDeleted;
        Dictionary<long, DiffMoved> mDstMoved;
        /// <summary>
        /// Move-source conflicts created in the current search, keyed by the moved declaration's
        /// id.
        /// </summary>
        Dictionary<long, MoveSourceDeleteConflict> mSourceMoveConflicts;
    }
}
