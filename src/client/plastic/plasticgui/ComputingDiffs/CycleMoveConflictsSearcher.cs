using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    /// <summary>
    /// Finds pairs of moved namespaces or types where each side moved one under the other, so that
    /// merging both moves would make each contain the other. Each such pair is added to the merge
    /// result as a CycleMovedConflict.
    /// </summary>
    internal class CycleMoveConflictsSearcher
    {
        internal CycleMoveConflictsSearcher(SemanticMergeResult mergeResult)
        {
            mMergeResult = mergeResult;
        }

        internal void FindCycleMoveConflicts(
            DiffResult srcDiffs,
            DiffResult dstDiffs,
            TreeNode srcTree,
            TreeNode dstTree)
        {
            // The search for cycle move conflicts is an expensive operation and it only makse sense if the number
            // of the moved code elements is bigger than 0 in both the src and dst trees so the cycle may be created.
            if (dstDiffs.Moved.Count == 0 || srcDiffs.Moved.Count == 0)
                return;

            // The caches are instance fields that live only for this call, so one searcher must
            // not run two searches at the same time.
            InitializeSearcher(srcDiffs, dstDiffs, srcTree, dstTree);

            FindCycleMoveConflicts(srcDiffs.Moved, dstDiffs.Moved);

            // Dropping the caches releases the references to both trees once the search ends.
            CleanSearcher();
        }

        void InitializeSearcher(
            DiffResult srcDiffs,
            DiffResult dstDiffs,
            TreeNode srcTree,
            TreeNode dstTree)
        {
            mSrcParentNodeCache = new ParentNodeCache(srcTree);
            mDstParentNodeCache = new ParentNodeCache(dstTree);
            mSrcMovedItemCache = new MovedItemCache(srcDiffs.Moved);
            mDstMovedItemCache = new MovedItemCache(dstDiffs.Moved);
        }

        void CleanSearcher()
        {
            mSrcParentNodeCache = null;
            mDstParentNodeCache = null;
            mSrcMovedItemCache = null;
            mDstMovedItemCache = null;
        }

        void FindCycleMoveConflicts(
            List<DiffMoved> srcMoves,
            List<DiffMoved> dstMoves)
        {
            // Every src move is checked against every dst move, so the cost grows with the product
            // of both counts. The cheap filters go first, and the tree-walking checks run only on
            // the pairs that pass them.
            foreach (DiffMoved srcMove in srcMoves)
            {
                if (!IsPossibleContainCycle(srcMove.Declaration))
                    continue;

                foreach (DiffMoved dstMove in dstMoves)
                {
                    if (!IsPossibleContainCycle(dstMove.Declaration))
                        continue;

                    // Check if both moves are not refering to the same code element
                    if (srcMove.Declaration.Id == dstMove.Declaration.Id)
                        continue;

                    // A cycle conflict requires that all the code elements involved in the cycle
                    // are moved, and this can only happen if the dstMove code element is being moved
                    // under the src moved code element, which may have happened directly or indirectly.
                    if (!mDstParentNodeCache.IsNodeUnderFolder(dstMove.Declaration.Id, srcMove.Declaration.Id))
                        continue;

                    // If the src diff has also been moved to under the dst diff, a cycle in the
                    // code element dependency has been created so we need to check whether it is broken.
                    if (!mSrcParentNodeCache.IsNodeUnderFolder(srcMove.Declaration.Id, dstMove.Declaration.Id))
                        continue;

                    // Check if in any of the code elements next moves the cycle is broken but the move went outside so
                    // we don't need to flag the conflict, for example because an automerge cycle conflict resolution
                    if (IsCycleBroken(srcMove, dstMove))
                        continue;

                    CreateCycleMoveConflict(srcMove, dstMove);
                }
            }
        }

        /// <summary>
        /// Only namespaces and types can contain other declarations, so only their moves can form a
        /// cycle. MovedItemCache uses the same filter, so other moves are never returned from it.
        /// </summary>
        static bool IsPossibleContainCycle(Declaration declaration)
        {
            return declaration is NamespaceDeclaration || declaration is TypeDeclaration;
        }

        /// <summary>
        /// The cycle counts as broken when a declaration between one moved element and the other
        /// was also moved, on the opposite side, to a place outside the first element. Each tree's
        /// relative parents are checked against the opposite side's moves and parent cache.
        /// </summary>
        bool IsCycleBroken(DiffMoved srcMove, DiffMoved dstMove)
        {
            // Checks if one of the relative parents of the srcDiff was moved to a folder which is outside of the
            // dst diff parent folder.
            IList<long> relativeParents = mSrcParentNodeCache.GetItemRelativeParents(
                srcMove.Declaration.Id, dstMove.Declaration.Id);
            if (IsRelativeParentMoveOutside(
                    relativeParents, mDstMovedItemCache, srcMove.Declaration.Id, mDstParentNodeCache))
                return true;

            // Checks if one of the relative parents of the dstDiff was moved to a folder which is outside of the
            // src diff parent folder.
            relativeParents = mDstParentNodeCache.GetItemRelativeParents(
                dstMove.Declaration.Id, srcMove.Declaration.Id);

            return IsRelativeParentMoveOutside(
                relativeParents, mSrcMovedItemCache, dstMove.Declaration.Id, mSrcParentNodeCache);
        }

        /// <summary>
        /// Returns true as soon as one relative parent has moves and none of them lands under
        /// parentId. A parent with no recorded moves is skipped, not treated as outside. A null or
        /// empty list gives false.
        /// </summary>
        static bool IsRelativeParentMoveOutside(
            IList<long> relativeParents, MovedItemCache movedItems, long parentId, ParentNodeCache parentsCache)
        {
            if (relativeParents == null || relativeParents.Count == 0)
                return false;

            foreach (long relativeParentId in relativeParents)
            {
                List<DiffMoved> relativeParentMoves = movedItems.GetDirectoryMoves(relativeParentId);

                if (relativeParentMoves == null || relativeParentMoves.Count == 0)
                    continue;

                bool isMoveOutside = true;
                foreach (DiffMoved move in relativeParentMoves)
                {
                    // Check whether the relative parent move is outside the parent (src or dst) folder
                    if (!parentsCache.IsNodeUnderFolder(move.ParentId, parentId))
                        continue;

                    isMoveOutside = false;
                    break;
                }

                // If at least one relative parent move is outside the folder the cycle must be broken
                if (isMoveOutside)
                    return true;
            }

            return false;
        }

        void CreateCycleMoveConflict(DiffMoved srcMove, DiffMoved dstMove)
        {
            mMergeResult.AddConflict(new CycleMovedConflict(srcMove, dstMove), mMergeResult.CycleMoved);
        }

        SemanticMergeResult mMergeResult;
        ParentNodeCache mSrcParentNodeCache;
        ParentNodeCache mDstParentNodeCache;
        MovedItemCache mSrcMovedItemCache;
        MovedItemCache mDstMovedItemCache;

        /// <summary>
        /// A lazy index of namespace and type moves by declaration id, built on the first lookup.
        /// One id can map to several moves, kept in list order. Ids with no move give null.
        /// </summary>
        class MovedItemCache
        {
            internal MovedItemCache(List<DiffMoved> moves)
            {
                mMoves = moves;
            }

            internal List<DiffMoved> GetDirectoryMoves(long itemId)
            {
                Initialize();

                List<DiffMoved> moves;
                if (mItemMovedById.TryGetValue(itemId, out moves))
                    return moves;

                return null;
            }

            void Initialize()
            {
                if (mItemMovedById != null)
                    return;

                mItemMovedById = new Dictionary<long, List<DiffMoved>>();
                foreach (DiffMoved move in mMoves)
                {
                    if (!IsPossibleContainCycle(move.Declaration))
                        continue;

                    List<DiffMoved> moves;
                    if (!mItemMovedById.TryGetValue(move.Declaration.Id, out moves))
                    {
                        moves = new List<DiffMoved>();
                        mItemMovedById.Add(move.Declaration.Id, moves);
                    }

                    moves.Add(move);
                }
            }

            List<DiffMoved> mMoves;
            Dictionary<long, List<DiffMoved>> mItemMovedById;
        }
    }
}
