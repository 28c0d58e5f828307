/*
 * Runs one semantic merge over the base, source and destination trees held by a
 * SemanticMergeSource, and folds in conflicts that were already resolved. CalculateConflicts
 * builds one tree builder per side and rewrites each side's tree with the stored resolutions. It
 * then hands the three trees to a MergeTree to find conflicts and operations. The result is
 * patched afterwards: stored resolutions replace their fresh twins, destination dependencies are
 * appended, and optional declaration merging may add more resolutions. The destination tree is
 * then written back as ResultTree, so mMergeSource is both input and output.
 */
using System;
using System.Collections.Generic;
using Codice.Tree;

namespace Codice.CM.SemanticMerge
{
    public class MergeResolver
    {
        #region Constructors

        public MergeResolver(
            SemanticMergeSource mergeSource,
            bool mergeDeclarations,
            TextComparer.Settings textSettings,
            IFormatter formatter,
            IAutomatic3WayMergeExecutor automatic3WayMergeExecutor)
        {
            mMergeSource = mergeSource;
            mTextSettings = textSettings;
            mFormatter = formatter;

            // When mergeDeclarations is false the resolver field stays null, and
            // CalculateConflicts skips the declaration step.
            if (!mergeDeclarations)
                return;

            mMergeDecResolver = new AutomaticMergeDeclarationsResolver(
                mTextSettings.TabSpaces,
                mFormatter,
                automatic3WayMergeExecutor);
        }
        #endregion

        #region Public methods
        public SemanticMergeResult CalculateMerge()
        {
            return CalculateConflicts(
                mMergeSource.BaseTree,
                mMergeSource.SrcTree,
                mMergeSource.DstTree);
        }

        public SemanticMergeResult CalculateConflicts(TreeNode baseTree, TreeNode srcTree, TreeNode dstTree)
        {
            // Both builders see the trees as passed in, before either side is rewritten. The
            // source builder is null when nothing was solved; ApplyConflictsResolutionsOnSrc
            // returns before touching it in that case.
            MergeDstTreeBuilder dstBuilder = GetMergeDstTreeBuilder(
                baseTree, srcTree, dstTree);

            MergeSrcTreeBuilder srcBuilder = GetMergeSrcTreeBuilder(
                baseTree, srcTree, dstTree);

            // FindMerge then diffs base against trees that already reflect earlier decisions. With
            // no solved conflicts both trees come back unchanged.
            srcTree = ApplyConflictsResolutionsOnSrc(srcBuilder, srcTree);
            dstTree = ApplyConflictsResolutionsOnDst(dstBuilder, dstTree);

            MergeTree merge = new MergeTree();
            merge.FindMerge(
                baseTree,
                srcTree,
                dstTree,
                mMergeSource.SrcManualMatches,
                mMergeSource.DstManualMatches,
                mMergeSource.PreviousSolvedConflicts,
                mTextSettings,
                mFormatter);

            if (merge.MergeResult == null)
                return merge.MergeResult;

            AdjustResult(
                merge.MergeResult,
                dstBuilder.GetAddDependencies(),
                dstBuilder.GetMoveDependencies());

            if (mMergeDecResolver != null)
                MergeDeclarations(merge.MergeResult, srcTree, dstTree, dstBuilder);

            SetResultTree(dstBuilder, dstTree);

            return merge.MergeResult;
        }
        #endregion

        #region Private methods

        void AdjustResult(
            SemanticMergeResult result,
            List<Difference> addDependencies,
            List<Difference> moveDependencies)
        {
            AddSolvedConflictsToResult(result);
            result.AddDifferences<Difference>(addDependencies, result.AddDependencies);
            result.AddDifferences<Difference>(moveDependencies, result.MoveDependencies);
        }

        /// <summary>
        /// Resolutions from the declarations resolver are appended to the source's solved list and
        /// applied to dstTree at once. After that, HasSolvedConflicts also sees them.
        /// </summary>
        void MergeDeclarations(SemanticMergeResult result, TreeNode srcTree, TreeNode dstTree, MergeDstTreeBuilder dstBuilder)
        {
            mMergeDecResolver.MergeDeclarations(result, srcTree, dstTree);
            if (mMergeDecResolver.SolvedConflicts.Count == 0)
                return;
            mMergeSource.PreviousSolvedConflicts.AddRange(mMergeDecResolver.SolvedConflicts);
            dstBuilder.ApplyConflicts(dstTree, mMergeDecResolver.SolvedConflicts);
        }

        /// <summary>
        /// With manual changes or solved conflicts, including any MergeDeclarations just added,
        /// dstTree is stored as it is. With solved conflicts and no manual changes it was already
        /// rebuilt by ApplyConflictsResolutionsOnDst. Only when neither exists is it passed through
        /// BuildTreeToChange here.
        /// </summary>
        void SetResultTree(MergeDstTreeBuilder dstBuilder, TreeNode dstTree)
        {
            if (HasManualChanges() || HasSolvedConflicts())
            {
                mMergeSource.ResultTree = dstTree;
                return;
            }
            dstTree = dstBuilder.BuildTreeToChange(dstTree);
            mMergeSource.ResultTree = dstTree;
        }

        /// <summary>
        /// Null entries and conflicts that GetSolvedConflictList maps to no list are skipped.
        /// </summary>
        private void AddSolvedConflictsToResult(SemanticMergeResult mergeResult)
        {
            List<Conflict> solvedConflicts = GetSolvedConflicts();
            if (solvedConflicts == null)
                return;
            foreach (Conflict conflict in solvedConflicts)
            {
                if (conflict == null)
                    continue;
                List<Conflict> conflictList = GetSolvedConflictList(conflict, mergeResult);
                if (conflictList == null)
                    continue;
                IncludeSolvedConflict(conflict, conflictList);
            }
        }

        /// <summary>
        /// The first matching type check wins, and for most kinds the source diff's type picks the
        /// list. Example: an AddedMovedConflict whose SrcDiff is Moved goes to MovedAdded;
        /// otherwise it goes to AddedMoved.
        /// </summary>
        private List<Conflict> GetSolvedConflictList(Conflict conflict, SemanticMergeResult mergeResult)
        {
            if (conflict is DivergentMoveConflict)
                return mergeResult.DivergentMoved;
            if (conflict is CycleMovedConflict)
                return mergeResult.CycleMoved;
            if (conflict is ModifiedModifiedConflict)
                return mergeResult.ModifiedModified;
            if (conflict is EvilTwinConflict)
            {
                if (conflict.SrcDiff.Type == DifferenceType.Moved)
                    return mergeResult.MovedEvilTwins;
                return mergeResult.EvilTwins;
            }
            if (conflict is AddedMovedConflict)
            {
                if (conflict.SrcDiff.Type == DifferenceType.Moved)
                    return mergeResult.MovedAdded;
                return mergeResult.AddedMoved;
            }
            if (conflict is MoveSourceDeleteConflict)
            {
                if (conflict.SrcDiff.Type == DifferenceType.Moved)
                    return mergeResult.MovedSourceDeleted;
                return mergeResult.DeletedMovedSource;
            }
            // The source diff is checked first, so a SrcDiff of Added means AddedDeleted whatever
            // DstDiff is. If neither diff matches, the conflict falls through to null.
            if (conflict is ChangeDeleteConflict)
            {
                if (conflict.SrcDiff.Type == DifferenceType.Added)
                    return mergeResult.AddedDeleted;
                if (conflict.SrcDiff.Type == DifferenceType.Changed)
                    return mergeResult.ModifiedDeleted;
                if (conflict.SrcDiff.Type == DifferenceType.Moved)
                    return mergeResult.MovedDeleted;
                if (conflict.DstDiff.Type == DifferenceType.Added)
                    return mergeResult.DeletedAdded;
                if (conflict.DstDiff.Type == DifferenceType.Changed)
                    return mergeResult.DeletedModified;
                if (conflict.DstDiff.Type == DifferenceType.Moved)
                    return mergeResult.DeletedMoved;
            }
            return null;
        }

        /// <summary>
        /// Equals finds the entry for the same conflict, and the stored instance takes its slot,
        /// keeping list order. Only the first equal entry is replaced; with no match the conflict
        /// is appended.
        /// </summary>
        private void IncludeSolvedConflict(Conflict conflict, List<Conflict> conflictList)
        {
            for (int i=0;i<conflictList.Count;i++)
            {
                if (!conflict.Equals(conflictList[i]))
                    continue;
                conflictList[i] = conflict;
                return;
            }

            conflictList.Add(conflict);
        }

        /// <summary>
        /// The tree goes through BuildTreeToChange only when there are no manual changes; otherwise
        /// resolutions are applied to the tree as given.
        /// </summary>
        private TreeNode ApplyConflictsResolutionsOnDst(MergeDstTreeBuilder dstBuilder, TreeNode dstTree)
        {
            if (!HasSolvedConflicts())
                return dstTree;

            if (!HasManualChanges())
            {
                dstTree = dstBuilder.BuildTreeToChange(dstTree);
            }

            dstBuilder.ApplyConflicts(dstTree, GetSolvedConflicts());

            return dstTree;
        }

        private TreeNode ApplyConflictsResolutionsOnSrc(MergeSrcTreeBuilder srcBuilder, TreeNode srcTree)
        {
            if (!HasSolvedConflicts())
                return srcTree;

            // Unlike the destination side, this always rebuilds before applying.
            srcTree = srcBuilder.BuildTreeToChange(srcTree);
            srcBuilder.ApplyConflicts(srcTree, GetSolvedConflicts());
            return srcTree;
        }


        /// <summary>
        /// This always returns a builder, because CalculateConflicts reads its dependencies and
        /// SetResultTree may call BuildTreeToChange on it. The restorers are enabled only when
        /// resolutions exist. It mirrors GetMergeSrcTreeBuilder with the sides swapped.
        /// </summary>
        MergeDstTreeBuilder GetMergeDstTreeBuilder(
            TreeNode baseTree, TreeNode srcTree, TreeNode dstTree)
        {
            MergeDstTreeBuilder builder = new MergeDstTreeBuilder ();

            if (!HasSolvedConflicts())
                return builder;

            builder.EnableMissingNodeRestorer(baseTree, srcTree);
            builder.EnableMovedNodeFinder(baseTree,
                mMergeSource.DstManualMatches,
                mTextSettings,
                mFormatter);
            builder.EnableDeletedRestorer(dstTree);

            return builder;
        }
        
        MergeSrcTreeBuilder GetMergeSrcTreeBuilder(
            TreeNode baseTree, TreeNode srcTree, TreeNode dstTree)
        {
            if (!HasSolvedConflicts())
                return null;

            MergeSrcTreeBuilder builder = new MergeSrcTreeBuilder ();
            builder.EnableMissingNodeRestorer(baseTree, dstTree);
            builder.EnableMovedNodeFinder(baseTree,
                mMergeSource.SrcManualMatches,
                mTextSettings,
                mFormatter);
            builder.EnableDeletedRestorer(srcTree);

            return builder;
        }

        /// <summary>
        /// A null list counts as empty.
        /// </summary>
        bool HasManualChanges()
        {
            return mMergeSource.ManualChanges != null && mMergeSource.ManualChanges.Count != 0;
        }

        bool HasSolvedConflicts()
        {
            return mMergeSource.PreviousSolvedConflicts != null
                && mMergeSource.PreviousSolvedConflicts.Count > 0;
        }

        List<Conflict> GetSolvedConflicts()
        {
            return mMergeSource.PreviousSolvedConflicts;
        }

        #endregion

        #region Private fields

        /// <summary>
        /// Read for trees and matches; PreviousSolvedConflicts and ResultTree are written here.
        /// </summary>
        SemanticMergeSource mMergeSource;

        TextComparer.Settings mTextSettings;
        IFormatter mFormatter;

        AutomaticMergeDeclarationsResolver mMergeDecResolver;

        #endregion
    }
}
