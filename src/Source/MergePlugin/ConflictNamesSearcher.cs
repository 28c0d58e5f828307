/*
 * Pairs each source-side added or moved declaration with a destination-side added or moved
 * declaration of the same identifier and parent. Each pair becomes an evil-twin or added/moved
 * conflict. FindConflicts runs four passes in fixed order, first against a name cache of
 * destination additions, then against one of destination moves. Pairs whose declarations prove
 * equal are discarded or made automatic before the rest go into the result. Every pairing is
 * remembered by id across passes and calls, which lets children of a paired container pair too.
 */
using System;
using System.Collections.Generic;

using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    internal class ConflictNamesSearcher
    {
        internal ConflictNamesSearcher(SemanticMergeResult mergeResult)
        {
            mMergeResult = mergeResult;
            mDifferenceIdsMatchedAsEvilTwin =
                new Dictionary<long, long>();
        }

        /// <summary>
        /// Order matters: HaveSameParentId can only use a parent pairing recorded earlier. A child
        /// pairs across differing parent ids only if its container was paired in an earlier pass or
        /// earlier in the same list.
        /// </summary>
        internal void FindConflicts(
            DiffResult srcDiffs,
            DiffResult dstDiffs,
            TreeNode srcTree,
            TreeNode dstTree)
        {
            NameDifferencesCache nameDiffsCache = new NameDifferencesCache(dstDiffs.Added);
            FindEvilTwins(srcTree, dstTree, srcDiffs, nameDiffsCache);
            FindMovedAddedConflicts(srcTree, dstTree, srcDiffs, nameDiffsCache);

            nameDiffsCache = new NameDifferencesCache(dstDiffs.Moved);
            FindMovedEvilTwins(srcTree, dstTree, srcDiffs, nameDiffsCache);
            FindAddedMovedConflicts(srcTree, dstTree, srcDiffs, nameDiffsCache);
        }

        //added conflicts
        void FindEvilTwins(
            TreeNode srcTree,
            TreeNode dstTree,
            DiffResult srcDiffs,
            NameDifferencesCache nameDiffsCache)
        {
            List<Conflict> conflictList = GetNameConflicts(srcDiffs.Added, nameDiffsCache);
            FilterEqualAdded(conflictList, srcTree, dstTree);
            mMergeResult.AddConflicts(conflictList, mMergeResult.EvilTwins);
        }

        void FindMovedEvilTwins(
            TreeNode srcTree,
            TreeNode dstTree,
            DiffResult srcDiffs,
            NameDifferencesCache nameDiffsCache)
        {
            List<Conflict> conflictList = GetNameConflicts(srcDiffs.Moved, nameDiffsCache);
            FilterEqualMoved(conflictList, srcTree, dstTree);
            mMergeResult.AddConflicts(conflictList, mMergeResult.MovedEvilTwins);
        }

        void FindAddedMovedConflicts(
            TreeNode srcTree,
            TreeNode dstTree,
            DiffResult srcDiffs,
            NameDifferencesCache nameDiffsCache)
        {
            List<Conflict> conflictList = GetNameConflicts(srcDiffs.Added, nameDiffsCache);
            FilterEqualAdded(conflictList, srcTree, dstTree);
            mMergeResult.AddConflicts(conflictList, mMergeResult.AddedMoved);
        }

        void FindMovedAddedConflicts(
            TreeNode srcTree,
            TreeNode dstTree,
            DiffResult srcDiffs,
            NameDifferencesCache nameDiffsCache)
        {
            List<Conflict> conflictList = GetNameConflicts(srcDiffs.Moved, nameDiffsCache);
            FilterEqualMoved(conflictList, srcTree, dstTree);
            mMergeResult.AddConflicts(conflictList, mMergeResult.MovedAdded);
        }

        List<Conflict> GetNameConflicts<T>(
            List<T> srcDiffs,
            NameDifferencesCache nameDiffsCache) 
            where T : Difference
        {
            // Returns null rather than an empty list when nothing pairs; FilterEqualAdded and
            // FilterEqualMoved return at once on null.
            if (srcDiffs == null || srcDiffs.Count == 0 || !nameDiffsCache.HasDifferences())
                return null;

            List<Conflict> conflicts = null;
            // Fresh for each pass, so a destination diff can be claimed once per pass but again in
            // a later pass.
            List<Difference> dstDiffsAlreadyMatched =
                new List<Difference>();

            foreach (T srcDiff in srcDiffs)
            {
                Difference sameDiff = GetSameNameDifference(srcDiff, nameDiffsCache, dstDiffsAlreadyMatched);
                if (sameDiff == null)
                    continue;

                if (conflicts == null)
                    conflicts = new List<Conflict>();

                conflicts.Add(CreateConflict(srcDiff, sameDiff));

                // Recorded before filtering, so even pairs later discarded as equal still let
                // their children pair.
                mDifferenceIdsMatchedAsEvilTwin[srcDiff.Declaration.Id] = sameDiff.Declaration.Id;

                // A destination difference already matched must not be matched again,
                // e.g. class Foo has methods fn(Foo) and fn(), where fn(Foo) was renamed on destination.
                dstDiffsAlreadyMatched.Add(sameDiff);
            }

            return conflicts;
        }

        /// <summary>
        /// Returns the first candidate, in cache order, that passes all checks. A candidate with
        /// the same declaration id wins outright, ahead of the parent and already-claimed checks.
        /// Example: source adds fn(int) under class 5, and the destination added fn(string) and
        /// fn(int) under 5. The first fails the type check and the second is returned.
        /// </summary>
        Difference GetSameNameDifference(
            Difference srcDiff, 
            NameDifferencesCache nameDiffsCache,
            List<Difference> dstDiffsAlreadyMatched)
        {
            if (!nameDiffsCache.HasDifferences())
                return null;

            List<Difference> diffsWithTheSameName =
                nameDiffsCache.GetSameNameDifferences(srcDiff.Declaration.Identifier);

            if (diffsWithTheSameName == null)
                return null;

            Difference firstMatchingDifference = null;

            foreach (Difference diff in diffsWithTheSameName)
            {
                if (diff.Declaration.Id == srcDiff.Declaration.Id)
                    return diff;

                if (!HaveSameParentId(diff, srcDiff))
                   continue;

                // on the added we care about that the DST added has not been handled before.
                // on changes, there might well be 2, which should be considered renames only if the types match
                if (dstDiffsAlreadyMatched.Contains(diff))
                    continue;

                // When either side is not Parametrizable, matching identifier and parent are
                // enough.
                if (!HaveParameters(diff.Declaration, srcDiff.Declaration))
                {
                    firstMatchingDifference = GetFirstMatchingDifference(
                        firstMatchingDifference, diff);
                    continue;
                }

                if (diff.Declaration.Alias != srcDiff.Declaration.Alias)
                    continue;

                if (!HaveSameParameters(diff.Declaration, srcDiff.Declaration))
                    continue;

                firstMatchingDifference = GetFirstMatchingDifference(
                    firstMatchingDifference, diff);
            }

            return firstMatchingDifference;
        }

        bool HaveParameters(Declaration baseDeclaration, Declaration srcDeclaration)
        {
            if (!(baseDeclaration is Parametrizable))
                return false;

            if (!(srcDeclaration is Parametrizable))
                return false;

            return true;
        }

        /// <summary>
        /// Only the parameter count and per-position types are compared; names are ignored. A null
        /// list counts as empty. Example: (int a, string b) matches (int x, string y) but not
        /// (string b, int a). Both declarations must be Parametrizable, which the HaveParameters
        /// check before the call ensures.
        /// </summary>
        bool HaveSameParameters(Declaration baseDeclaration, Declaration srcDeclaration)
        {
            Parametrizable baseParametrizable = baseDeclaration as Parametrizable;
            Parametrizable srcParametrizable = srcDeclaration as Parametrizable;

            if (AreEmptyParameters(baseParametrizable.Parameters) &&
                AreEmptyParameters(srcParametrizable.Parameters))
                return true;

            if (AreEmptyParameters(baseParametrizable.Parameters) ||
                AreEmptyParameters(srcParametrizable.Parameters))
                return false;

            if (baseParametrizable.Parameters.Count != srcParametrizable.Parameters.Count)
                return false;

            for (int i = 0; i < baseParametrizable.Parameters.Count; i++)
            {
                if (baseParametrizable.Parameters[i].Type != srcParametrizable.Parameters[i].Type)
                    return false;
            }

            return true;
        }

        bool AreEmptyParameters(List<ParameterDeclaration> parameters)
        {
            return parameters == null || parameters.Count == 0;
        }

        /// <summary>
        /// Example: source class 40 was paired earlier with destination class 90. A source method
        /// under 40 and a destination method under 90 then count as siblings.
        /// </summary>
        bool HaveSameParentId(Difference diff, Difference srcDiff)
        {
            if (diff.ParentId == srcDiff.ParentId)
                return true;

            long mappedTo;

            if (!mDifferenceIdsMatchedAsEvilTwin.TryGetValue(srcDiff.ParentId, out mappedTo))
                return false;

            return mappedTo == diff.ParentId;
        }

        /// <summary>
        /// Iterates over a copy because conflictList is changed inside the loop, and enumerating it
        /// directly would throw. Same-id pairs are discarded outright. Pairs with equal content
        /// become automatic if only their positions differ and are discarded otherwise. All other
        /// pairs stay as conflicts.
        /// </summary>
        void FilterEqualAdded(
            List<Conflict> conflictList,
            TreeNode srcTree,
            TreeNode dstTree)
        {
            if (conflictList == null || conflictList.Count == 0)
                return;

            List<Conflict> workList = new List<Conflict>(conflictList);

            foreach (Conflict conflict in workList)
            {
                if (conflict.SrcDiff.Declaration.Id == conflict.DstDiff.Declaration.Id)
                {
                    mMergeResult.AddDiscardedDifference(conflict.SrcDiff, mMergeResult.DiscardedAdded);
                    conflictList.Remove(conflict);
                    continue;
                }

                if (!IsEquals(
                        conflict.SrcDiff.Declaration, conflict.DstDiff.Declaration,
                        srcTree, dstTree))
                    continue;

                if (conflict.SrcDiff.Position != conflict.DstDiff.Position)
                    conflict.SetAutomatic();
                else
                {
                    mMergeResult.AddDiscardedDifference(conflict.SrcDiff, mMergeResult.DiscardedAdded);
                    conflictList.Remove(conflict);
                }
            }
        }

        /// <summary>
        /// Same steps as FilterEqualAdded, but discards go to DiscardedMoved.
        /// </summary>
        void FilterEqualMoved(
            List<Conflict> conflictList,
            TreeNode srcTree,
            TreeNode dstTree)
        {
            if (conflictList == null || conflictList.Count == 0)
                return;

            List<Conflict> workList = new List<Conflict>(conflictList);

            foreach (Conflict conflict in workList)
            {
                if (conflict.SrcDiff.Declaration.Id == conflict.DstDiff.Declaration.Id)
                {
                    mMergeResult.AddDiscardedDifference(conflict.SrcDiff, mMergeResult.DiscardedMoved);
                    conflictList.Remove(conflict);
                    continue;
                }

                if (!IsEquals(
                        conflict.SrcDiff.Declaration, conflict.DstDiff.Declaration,
                        srcTree, dstTree))
                    continue;

                if (conflict.SrcDiff.Position != conflict.DstDiff.Position)
                    conflict.SetAutomatic();
                else
                {
                    mMergeResult.AddDiscardedDifference(conflict.SrcDiff, mMergeResult.DiscardedMoved);
                    conflictList.Remove(conflict);
                }
            }
        }

        /// <summary>
        /// Leaf declarations are compared on their own. A container is compared as its whole
        /// subtree, located by id in each tree.
        /// </summary>
        bool IsEquals(
            Declaration srcDeclaration, Declaration dstDeclaration,
            TreeNode srcTree, TreeNode dstTree)
        {
            if (!ContainerDeclaration.IsContainer(srcDeclaration))
            {
                return DeclarationComparer
                    .EqualsDeclaration(srcDeclaration, dstDeclaration);
            }

            return TreeNodeComparer.EqualsNode(
                TreeNodeFinder.FindNode(srcDeclaration.Id, srcTree),
                TreeNodeFinder.FindNode(dstDeclaration.Id, dstTree));
        }

        /// <summary>
        /// Returns an AddedMovedConflict when exactly one side is a move, and an EvilTwinConflict
        /// when both are additions or both are moves.
        /// </summary>
        Conflict CreateConflict(Difference srcDiff, Difference dstDiff)
        {
            if (dstDiff is DiffMoved && !(srcDiff is DiffMoved))
                return new AddedMovedConflict(srcDiff, dstDiff);

            if (srcDiff is DiffMoved && !(dstDiff is DiffMoved))
                return new AddedMovedConflict(srcDiff, dstDiff);

            return new EvilTwinConflict(srcDiff, dstDiff);
        }

        Difference GetFirstMatchingDifference(
            Difference firstMatchingDifference, Difference diff)
        {
            if (firstMatchingDifference == null)
                return diff;

            return firstMatchingDifference;
        }

        SemanticMergeResult mMergeResult;
        /// <summary>
        /// Maps source declaration id to destination declaration id for every pairing made. It is
        /// never cleared, so it spans all calls on this instance.
        /// </summary>
        Dictionary<long, long> mDifferenceIdsMatchedAsEvilTwin;
    }
}
