/*
 * Decides which source-side differences of a semantic merge become operations to apply, and stores
 * the result in the shared SemanticMergeResult. CalculateOperationsToApply copies the source adds,
 * modifies, moves and deletes into the matching *ToApply lists. It then strips out each difference
 * that already appears in a discard, conflict or warning list of the same result.
 * FilterConflictsAndOperationsUnderAddInConflict collects the descendants of container
 * declarations that were added in conflict and drops the operations and conflicts that touch those
 * descendants. CleanUnnecessaryMovesToApply drops moves that leave a declaration exactly where it
 * was. Every filter reads the conflict lists of the result, so those lists must be filled before
 * these calls.
 */
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    /// <summary>
    /// Keeps no state of its own besides the merge result, and every method edits that result's
    /// lists in place.
    /// </summary>
    internal class OperationsToApplyFilter
    {
        internal OperationsToApplyFilter(
            SemanticMergeResult mergeResult)
        {
            mMergeResult = mergeResult;
        }

        /// <summary>
        /// Each step fills one *ToApply list from srcDiffs and then removes the entries named by
        /// that kind's discard and conflict lists. previouslySolvedConflicts only affects modifies
        /// and may be null.
        /// </summary>
        internal void CalculateOperationsToApply(
            DiffResult srcDiffs,
            List<Conflict> previouslySolvedConflicts)
        {
            CalculateAddsToApply(srcDiffs);
            CalculateModifiesToApply(srcDiffs, previouslySolvedConflicts);
            CalculateMovesToApply(srcDiffs);
            CalculateDeletesToApply(srcDiffs);
        }

        internal void FilterConflictsAndOperationsUnderAddInConflict(
            TreeNode srcTree,
            TreeNode dstTree)
        {
            // Both caches map a declaration id to its tree node. The source cache holds nodes
            // under added containers in the source tree, and the destination cache holds those in
            // the destination tree.
            Dictionary<long, TreeNode> srcItemsUnderAddCache =
                new Dictionary<long, TreeNode>();

            Dictionary<long, TreeNode> dstItemsUnderAddCache =
                new Dictionary<long, TreeNode>(); ;

            // The three fill steps only add entries, so their order does not change the result. A
            // node reached from several conflicts is stored once.
            FillNodesUnderEvilTwins(
                srcTree, dstTree,
                srcItemsUnderAddCache,
                dstItemsUnderAddCache);

            FillNodesUnderAddMoveConflicts(
                srcTree, dstTree,
                srcItemsUnderAddCache,
                dstItemsUnderAddCache);

            FillNodesUnderAddDeleteConflicts(
                srcTree, dstTree,
                srcItemsUnderAddCache,
                dstItemsUnderAddCache);

            FilterOperationsAndConflictUnderAddInConflict(
                srcItemsUnderAddCache, dstItemsUnderAddCache);
        }

        /// <summary>
        /// A move is dropped only when its identifier, parent id and position all equal their base
        /// values. For example, base parent 7 at position 2 and new parent 7 at position 2 with the
        /// same identifier is removed, while a rename alone keeps the move.
        /// </summary>
        internal void CleanUnnecessaryMovesToApply()
        {
            // Walks backwards so that RemoveAt does not shift entries that are still to be
            // visited.
            for (int i = mMergeResult.MovesToApply.Count - 1; i >= 0; i--)
            {
                DiffMoved diffMoved = mMergeResult.MovesToApply[i] as DiffMoved;

                if (diffMoved.BaseDeclaration.Identifier != diffMoved.Declaration.Identifier)
                    continue;

                if (diffMoved.BaseParentId != diffMoved.ParentId)
                    continue;

                if (diffMoved.BasePosition != diffMoved.Position)
                    continue;

                mMergeResult.MovesToApply.RemoveAt(i);
            }
        }

        void CalculateAddsToApply(
            DiffResult srcDiffs)
        {
            // Starts from every source add, then removes the adds that were discarded or that take
            // part in evil-twin, added-moved or added-deleted conflicts, leaving those to the
            // conflict lists.
            mMergeResult.AddDifferences<Difference>(
                srcDiffs.Added, mMergeResult.AddsToApply);

            CleanDifferences(
                mMergeResult.AddsToApply, mMergeResult.DiscardedAdded);

            CleanDifferences(
                mMergeResult.AddsToApply, mMergeResult.EvilTwins);

            CleanDifferences(
                mMergeResult.AddsToApply, mMergeResult.AddedMoved);

            CleanDifferences(
                mMergeResult.AddsToApply, mMergeResult.AddedDeleted);
        }

        void CalculateMovesToApply(DiffResult srcDiffs)
        {
            // Starts from every source move and removes the ones that were discarded or that
            // appear in any of the six move-related conflict lists.
            mMergeResult.AddDifferences<DiffMoved>(
                srcDiffs.Moved, mMergeResult.MovesToApply);

            CleanDifferences(
                mMergeResult.MovesToApply, mMergeResult.DiscardedMoved);

            CleanDifferences(
                mMergeResult.MovesToApply, mMergeResult.MovedAdded);

            CleanDifferences(
                mMergeResult.MovesToApply, mMergeResult.DivergentMoved);

            CleanDifferences(
                mMergeResult.MovesToApply, mMergeResult.MovedEvilTwins);

            CleanDifferences(
                mMergeResult.MovesToApply, mMergeResult.CycleMoved);

            CleanDifferences(
                mMergeResult.MovesToApply, mMergeResult.MovedDeleted);

            CleanDifferences(
                mMergeResult.MovesToApply, mMergeResult.MovedSourceDeleted);
        }

        void CalculateDeletesToApply(DiffResult srcDiffs)
        {
            // Starts from every source delete and removes the discarded ones, those in
            // delete-related conflicts, and both sides of each delete-delete warning.
            mMergeResult.AddDifferences<Difference>(
                srcDiffs.Deleted, mMergeResult.DeletesToApply);

            CleanDifferences(
                mMergeResult.DeletesToApply, mMergeResult.DiscardedDeleted);

            CleanDifferences(
                mMergeResult.DeletesToApply, mMergeResult.DeletedAdded);

            CleanDifferences(
                mMergeResult.DeletesToApply, mMergeResult.DeletedModified);

            CleanDifferences(
                mMergeResult.DeletesToApply, mMergeResult.DeletedMoved);

            CleanDifferences(
                mMergeResult.DeletesToApply, mMergeResult.DeletedMovedSource);

            // Do not remove shared deletes! Integration will not work
            // when merging and integration target deletes the same code element!
            CleanDifferences(
                mMergeResult.DeletesToApply, mMergeResult.DeletedDeletedWarning);
        }

        void CalculateModifiesToApply(
            DiffResult srcDiffs, List<Conflict> previousSolvedConflicts)
        {
            // Modifies are typed as DiffChanged here because
            // CleanDifferecesFromPreviouslySolvedModifiedModifiedConflicts casts every entry to
            // that type.
            mMergeResult.AddDifferences<DiffChanged>(
                srcDiffs.Modified, mMergeResult.ModifiesToApply);

            CleanDifferences(
                mMergeResult.ModifiesToApply, mMergeResult.DiscardedModified);

            CleanDifferences(
                mMergeResult.ModifiesToApply, mMergeResult.ModifiedModified);

            // Each previously solved modified-modified conflict removes at most one matching
            // modify from the list.
            CleanDifferecesFromPreviouslySolvedModifiedModifiedConflicts(
                mMergeResult.ModifiesToApply, previousSolvedConflicts);

            CleanDifferences(
                mMergeResult.ModifiesToApply, mMergeResult.ModifiedDeleted);
        }

        /// <summary>
        /// Removes each conflict's SrcDiff from diffs. Remove drops only the first equal entry and
        /// ignores entries that are absent, so a diff named by two conflicts is harmlessly removed
        /// once.
        /// </summary>
        static void CleanDifferences(
            IList<Difference> diffs, List<Conflict> conflictsList)
        {
            if (conflictsList.Count == 0)
                return;

            foreach (Conflict conflict in conflictsList)
            {
                diffs.Remove(conflict.SrcDiff);
            }
        }

        /// <summary>
        /// Works like the conflict overload, but takes a plain list of differences, such as the
        /// discarded lists.
        /// </summary>
        static void CleanDifferences(
            IList<Difference> diffs, IList<Difference> diffsToRemove)
        {
            if (diffsToRemove.Count == 0)
                return;

            foreach (Difference conflict in diffsToRemove)
            {
                diffs.Remove(conflict);
            }
        }

        /// <summary>
        /// Removes both the source delete and the destination delete of each warning from diffs.
        /// Entries that are not in diffs are ignored by Remove.
        /// </summary>
        static void CleanDifferences(
            List<Difference> diffs,
            List<DeleteDeleteWarning> warningsToRemove)
        {
            foreach (DeleteDeleteWarning warning in warningsToRemove)
            {
                diffs.Remove(warning.SrcDelete);
                diffs.Remove(warning.DstDelete);
            }
        }

        /// <summary>
        /// For each previously solved ModifiedModifiedConflict, scans diffs from the end and
        /// removes the first entry that DifferenceComparer.EqualsDiffChangedAllowingMove matches
        /// against the conflict's SrcDiff, then stops. Other conflict kinds are skipped, and a null
        /// or empty list leaves diffs unchanged.
        /// </summary>
        static void CleanDifferecesFromPreviouslySolvedModifiedModifiedConflicts(
            List<Difference> diffs, List<Conflict> previousSolvedConflicts)
        {
            if (previousSolvedConflicts == null
                || previousSolvedConflicts.Count == 0)
                return;

            foreach (Conflict conflict in previousSolvedConflicts)
            {
                if (!(conflict is ModifiedModifiedConflict))
                    continue;

                for (int i = diffs.Count - 1; i >= 0; i--)
                {
                    if (DifferenceComparer.EqualsDiffChangedAllowingMove(
                        (DiffChanged)diffs[i], (DiffChanged)conflict.SrcDiff))
                    {
                        diffs.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Operations to apply come from srcDiffs, so they are checked only against the source
        /// cache. Conflicts carry diffs from both sides, so they are checked against both caches.
        /// DeletesToApply is not filtered here.
        /// </summary>
        void FilterOperationsAndConflictUnderAddInConflict(
            Dictionary<long, TreeNode> srcItemsUnderAdd,
            Dictionary<long, TreeNode> dstItemsUnderAdd)
        {
            // When both caches are empty, no added container has descendants and there is nothing
            // to filter.
            if (!HasAddInConflict(srcItemsUnderAdd, dstItemsUnderAdd))
                return;

            FilterOperationsToApplyUnderAddInConflict(
                srcItemsUnderAdd, mMergeResult.AddsToApply);

            FilterOperationsToApplyUnderAddInConflict(
                srcItemsUnderAdd, mMergeResult.MovesToApply);

            FilterOperationsToApplyUnderAddInConflict(
                srcItemsUnderAdd, mMergeResult.ModifiesToApply);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.ModifiedModified);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.DivergentMoved);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.CycleMoved);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.MovedEvilTwins);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.AddedMoved);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.MovedAdded);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.MovedDeleted);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.DeletedMoved);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.MovedSourceDeleted);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.DeletedMovedSource);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.ModifiedDeleted);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.DeletedModified);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.AddedDeleted);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.DeletedAdded);

            FilterConflictsUnderAddInConflict(
                srcItemsUnderAdd, dstItemsUnderAdd, mMergeResult.EvilTwins);
        }

        /// <summary>
        /// Removes each operation whose declaration id is a descendant of an added container in
        /// conflict. For example, if class C was added on both sides, a method added inside C is
        /// dropped here. C itself is never in the cache, because the caches hold only descendants.
        /// </summary>
        static void FilterOperationsToApplyUnderAddInConflict(
            Dictionary<long, TreeNode> srcItemsUnderAdds,
            List<Difference> operationsToApply)
        {
            if (srcItemsUnderAdds == null || srcItemsUnderAdds.Count == 0)
                return;

            Difference operation;
            for (int i = operationsToApply.Count - 1; i >= 0; i--)
            {
                operation = operationsToApply[i];

                if (!srcItemsUnderAdds.ContainsKey(operation.Declaration.Id))
                    continue;

                operationsToApply.RemoveAt(i);
            }
        }

        /// <summary>
        /// A conflict is removed when its SrcDiff declaration is in the source cache, or when it
        /// has a DstDiff whose declaration is in the destination cache. Conflicts without a DstDiff
        /// are checked on the source side only. The loop runs backwards so that RemoveAt keeps
        /// unvisited indices valid.
        /// </summary>
        static void FilterConflictsUnderAddInConflict(
            Dictionary<long, TreeNode> srcItemsUnderAdds,
            Dictionary<long, TreeNode> dstItemsUnderAdds,
            List<Conflict> conflicts)
        {
            Conflict conflict;
            for (int i = conflicts.Count - 1; i >= 0; i--)
            {
                conflict = conflicts[i];

                if (srcItemsUnderAdds != null
                    && srcItemsUnderAdds.ContainsKey(conflict.SrcDiff.Declaration.Id))
                {
                    conflicts.RemoveAt(i);
                    continue;
                }

                if (conflict.DstDiff != null
                    && (dstItemsUnderAdds != null && dstItemsUnderAdds.ContainsKey(conflict.DstDiff.Declaration.Id)))
                {
                    conflicts.RemoveAt(i);
                    continue;
                }
            }
        }

        /// <summary>
        /// Only containers are followed, judged by the source diff's declaration. For each one,
        /// descendants of the source node go into the source cache and descendants of the
        /// destination node go into the destination cache.
        /// </summary>
        void FillNodesUnderEvilTwins(
            TreeNode srcTree,
            TreeNode dstTree,
            Dictionary<long, TreeNode> srcItemsUnderAddsInConflict,
            Dictionary<long, TreeNode> dstItemsUnderAddsInConflict)
        {
            foreach (Conflict conflict in mMergeResult.EvilTwins)
            {
                EvilTwinConflict evilTwinConflict =
                    (EvilTwinConflict)conflict;

                if (!(evilTwinConflict.SrcDiff.Declaration is ContainerDeclaration))
                    continue;

                FillItemsUnderAddCache(
                    srcTree, evilTwinConflict.SrcDiff,
                    srcItemsUnderAddsInConflict);

                FillItemsUnderAddCache(
                    dstTree, evilTwinConflict.DstDiff,
                    dstItemsUnderAddsInConflict);
            }
        }

        /// <summary>
        /// AddedMoved entries contribute source-tree descendants of their SrcDiff, and MovedAdded
        /// entries contribute destination-tree descendants of their DstDiff. Both lists are cast to
        /// AddedMovedConflict.
        /// </summary>
        void FillNodesUnderAddMoveConflicts(
            TreeNode srcTree,
            TreeNode dstTree,
            Dictionary<long, TreeNode> srcItemsUnderAddsInConflict,
            Dictionary<long, TreeNode> dstItemsUnderAddsInConflict)
        {
            foreach (Conflict conflict in mMergeResult.AddedMoved)
            {
                AddedMovedConflict addedMovedConflict =
                    (AddedMovedConflict)conflict;

                if (!(addedMovedConflict.SrcDiff.Declaration is ContainerDeclaration))
                    continue;

                FillItemsUnderAddCache(
                    srcTree, addedMovedConflict.SrcDiff,
                    srcItemsUnderAddsInConflict);
            }

            foreach (Conflict conflict in mMergeResult.MovedAdded)
            {
                AddedMovedConflict movedAddedConflict =
                    (AddedMovedConflict)conflict;

                if (!(movedAddedConflict.DstDiff.Declaration is ContainerDeclaration))
                    continue;

                FillItemsUnderAddCache(
                    dstTree, movedAddedConflict.DstDiff,
                    dstItemsUnderAddsInConflict);
            }
        }

        /// <summary>
        /// Mirrors the add-move case: AddedDeleted entries feed the source cache from their
        /// SrcDiff, and DeletedAdded entries feed the destination cache from their DstDiff.
        /// </summary>
        internal void FillNodesUnderAddDeleteConflicts(
            TreeNode srcTree,
            TreeNode dstTree,
            Dictionary<long, TreeNode> srcItemsUnderAddsInConflict,
            Dictionary<long, TreeNode> dstItemsUnderAddsInConflict)
        {
            foreach (Conflict conflict in mMergeResult.AddedDeleted)
            {
                ChangeDeleteConflict changeDeleteConflict =
                    (ChangeDeleteConflict)conflict;

                if (!(changeDeleteConflict.SrcDiff.Declaration is ContainerDeclaration))
                    continue;

                FillItemsUnderAddCache(
                    srcTree, changeDeleteConflict.SrcDiff,
                    srcItemsUnderAddsInConflict);
            }

            foreach (Conflict conflict in mMergeResult.DeletedAdded)
            {
                ChangeDeleteConflict deleteChangeConflict =
                    (ChangeDeleteConflict)conflict;

                if (!(deleteChangeConflict.DstDiff.Declaration is ContainerDeclaration))
                    continue;

                FillItemsUnderAddCache(
                    dstTree, deleteChangeConflict.DstDiff,
                    dstItemsUnderAddsInConflict);
            }
        }

        /// <summary>
        /// Finds the node by declaration id using a new TreeNodeFinder over the whole tree, then
        /// records that node's descendants.
        /// </summary>
        void FillItemsUnderAddCache(
            TreeNode tree,
            Difference add,
            Dictionary<long, TreeNode> itemsUnderAddsInConflict)
        {
            TreeNodeFinder nodeFinder = new TreeNodeFinder(tree);
            TreeNode addNode = nodeFinder.GetNode(add.Declaration.Id);

            FillItemsUnderAddCache(addNode, itemsUnderAddsInConflict);
        }

        /// <summary>
        /// Adds every descendant of node, depth first, but never node itself. The first node seen
        /// for an id is kept and later duplicates are skipped without error. A leaf adds nothing.
        /// </summary>
        void FillItemsUnderAddCache(
            TreeNode node,
            Dictionary<long, TreeNode> itemsUnderAddsInConflict)
        {
            if (!node.HasChildren)
                return;

            foreach (TreeNode child in node.Children)
            {
                if (!itemsUnderAddsInConflict.ContainsKey(child.Declaration.Id))
                {
                    itemsUnderAddsInConflict.Add(child.Declaration.Id, child);
                }

                FillItemsUnderAddCache(child, itemsUnderAddsInConflict);
            }
        }

        static bool HasAddInConflict(
            Dictionary<long, TreeNode> srcItemsUnderAdd,
            Dictionary<long, TreeNode> dstItemsUnderAdd)
        {
            if (srcItemsUnderAdd != null && srcItemsUnderAdd.Count > 0)
                return true;

            return dstItemsUnderAdd != null && dstItemsUnderAdd.Count > 0;
        }

        /// <summary>
        /// Shared with the caller, and all Calculate, Filter and Clean methods rewrite its lists in
        /// place.
        /// </summary>
        readonly SemanticMergeResult mMergeResult;
    }
}
