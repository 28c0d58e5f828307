/*
 * Answers read-only questions about a MergeChangesTree: whether there is anything to merge, how
 * many directory and file conflicts remain, and the counts and sizes of files to modify, add,
 * delete and download. Every query goes through GetCategory, so a category hidden by the tree's
 * current filter counts as absent. When the tree is checkable, the counting queries include only
 * changes whose checked value is exactly true; otherwise every change in the category counts.
 */
using Codice.Client.BaseCommands.Merge;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeChangesTreeParser
    {
        /// <summary>
        /// Checks in order directory conflicts, file conflicts, then automatic merges, stopping at
        /// the first hit; DiscardedConflicts entries never make it return true.
        /// </summary>
        public static bool HasItemsToMerge(MergeChangesTree mergeChangesTree)
        {
            if (CategoryHasItems(mergeChangesTree,
                    MergeChangesCategory.Type.DirectoryConflicts))
                return true;

            if (HasFileConflicts(mergeChangesTree))
                return true;

            return HasAutomaticMerges(mergeChangesTree);
        }

        public static int GetDirectoryConflictsCount(MergeChangesTree mergeChangesTree)
        {
            return GetChangesCountForCategory(mergeChangesTree,
                MergeChangesCategory.Type.DirectoryConflicts);
        }

        /// <summary>
        /// Skips unchecked changes in a checkable tree, then resolved conflicts; three checked
        /// directory conflicts with one resolved give 2.
        /// </summary>
        public static int GetUnsolvedDirectoryConflictsCount(
            MergeChangesTree mergeChangesTree)
        {
            MergeChangesCategory directoryConflictsCategory =
                mergeChangesTree.GetCategory(
                    MergeChangesCategory.Type.DirectoryConflicts);

            if (directoryConflictsCategory == null)
                return 0;

            int result = 0;

            foreach (MergeChangeInfo mergeChangeInfo in directoryConflictsCategory.GetChanges())
            {
                bool isSkippedChange =
                    mergeChangesTree.IsCheckable() &&
                    CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true;

                if (isSkippedChange)
                    continue;

                if (mergeChangeInfo.DirectoryConflict.IsResolved())
                    continue;

                result++;
            }

            return result;
        }

        public static int GetFileConflictsCount(
            MergeChangesTree mergeChangesTree)
        {
            return GetChangesCountForCategory(mergeChangesTree,
                MergeChangesCategory.Type.FileConflicts);
        }

        /// <summary>
        /// File conflict resolution is kept outside the tree: solvedFileConflicts is asked by mount
        /// id and destination item id, so the same item under two mounts is tracked separately.
        /// Unchecked changes in a checkable tree are skipped first.
        /// </summary>
        public static int GetUnsolvedFileConflictsCount(
            MergeChangesTree mergeChangesTree,
            MergeSolvedFileConflicts solvedFileConflicts)
        {
            MergeChangesCategory fileConflictsCategory =
                mergeChangesTree.GetCategory(
                    MergeChangesCategory.Type.FileConflicts);

            if (fileConflictsCategory == null)
                return 0;

            int result = 0;

            foreach (MergeChangeInfo mergeChangeInfo in fileConflictsCategory.GetChanges())
            {
                bool isSkippedChange =
                    mergeChangesTree.IsCheckable() &&
                    CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true;

                if (isSkippedChange)
                    continue;

                if (solvedFileConflicts.IsResolved(
                        mergeChangeInfo.GetMount().Id,
                        mergeChangeInfo.FileConflict.Dst.RevInfo.ItemId))
                    continue;

                result++;
            }

            return result;
        }

        public static bool HasFileConflicts(
            MergeChangesTree mergeChangesTree)
        {
            return CategoryHasItems(
                mergeChangesTree,
                MergeChangesCategory.Type.FileConflicts);
        }

        /// <summary>
        /// Checks only that the category is visible and ignores checked state, so it can return
        /// true while GetDirectoryConflictsCount returns 0.
        /// </summary>
        public static bool HasDirectoryConflictsCategory(
            MergeChangesTree mergeChangesTree)
        {
            return mergeChangesTree.GetCategory(
                MergeChangesCategory.Type.DirectoryConflicts) != null;
        }

        /// <summary>
        /// Passes the summary by ref to each helper, so all three add onto the same counters; a
        /// missing or filtered-out category adds nothing.
        /// </summary>
        public static MergeViewTexts.ChangesToApplySummary GetChangesToApplySummary(
            MergeChangesTree mergeChangesTree)
        {
            MergeViewTexts.ChangesToApplySummary result;
            result = new MergeViewTexts.ChangesToApplySummary();

            GetChangedSummary(
                mergeChangesTree,
                ref result);

            GetAddedSummary(
                mergeChangesTree,
                ref result);

            GetDeletedSummary(
                mergeChangesTree,
                ref result);

            return result;
        }

        /// <summary>
        /// A changed file counts both as modified and as downloaded, using the size of its source
        /// revision; two checked changes of 100 and 50 bytes add 2 files and 150 to both totals.
        /// Entries without a source revision are skipped.
        /// </summary>
        static void GetChangedSummary(
            MergeChangesTree mergeChangesTree,
            ref MergeViewTexts.ChangesToApplySummary summary)
        {
            MergeChangesCategory changedCategory =
                mergeChangesTree.GetCategory(MergeChangesCategory.Type.Changed);

            if (changedCategory == null)
                return;

            foreach (MergeChangeInfo mergeChangeInfo in changedCategory.GetChanges())
            {
                bool isSkippedChange =
                    mergeChangesTree.IsCheckable() &&
                    CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true;

                if (isSkippedChange)
                    continue;

                RevisionInfo revisionInfo = mergeChangeInfo.FileConflict.Src.RevInfo;

                if (revisionInfo == null)
                    continue;

                summary.FilesToModify++;
                summary.SizeToModify += revisionInfo.Size;

                summary.FilesToDownload++;
                summary.SizeToDownload += revisionInfo.Size;
            }
        }

        /// <summary>
        /// Added directories are skipped, so only files count toward the added and downloaded
        /// totals.
        /// </summary>
        static void GetAddedSummary(
            MergeChangesTree mergeChangesTree,
            ref MergeViewTexts.ChangesToApplySummary summary)
        {
            MergeChangesCategory addedCategory =
                mergeChangesTree.GetCategory(MergeChangesCategory.Type.Added);

            if (addedCategory == null)
                return;

            foreach (MergeChangeInfo mergeChangeInfo in addedCategory.GetChanges())
            {
                bool isSkippedChange =
                    mergeChangesTree.IsCheckable() &&
                    CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true;

                if (isSkippedChange)
                    continue;

                RevisionInfo revisionInfo = mergeChangeInfo.GetRevision();

                if (revisionInfo == null ||
                    revisionInfo.Type == EnumRevisionType.ENU_RT_Dir)
                    continue;

                summary.FilesToAdd++;
                summary.SizeToAdd += revisionInfo.Size;

                summary.FilesToDownload++;
                summary.SizeToDownload += revisionInfo.Size;
            }
        }

        /// <summary>
        /// Deleted files add to the delete totals only, never to the download totals, and
        /// directories are skipped.
        /// </summary>
        static void GetDeletedSummary(
            MergeChangesTree mergeChangesTree,
            ref MergeViewTexts.ChangesToApplySummary summary)
        {
            MergeChangesCategory deletedCategory =
                mergeChangesTree.GetCategory(MergeChangesCategory.Type.Deleted);

            if (deletedCategory == null)
                return;

            foreach (MergeChangeInfo mergeChangeInfo in deletedCategory.GetChanges())
            {
                bool isSkippedChange =
                    mergeChangesTree.IsCheckable() &&
                    CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true;

                if (isSkippedChange)
                    continue;

                RevisionInfo revisionInfo = mergeChangeInfo.GetRevision();

                if (revisionInfo == null ||
                    revisionInfo.Type == EnumRevisionType.ENU_RT_Dir)
                    continue;

                summary.FilesToDelete++;
                summary.SizeToDelete += revisionInfo.Size;
            }
        }

        /// <summary>
        /// Without checkboxes it returns the category's child count directly; with them it counts
        /// only changes whose checked value is exactly true, so null counts as unchecked.
        /// </summary>
        static int GetChangesCountForCategory(
            MergeChangesTree mergeChangesTree,
            MergeChangesCategory.Type type)
        {
            MergeChangesCategory category =
                mergeChangesTree.GetCategory(type);

            if (category == null)
                return 0;

            if (!mergeChangesTree.IsCheckable())
                return category.GetChildrenCount();

            int result = 0;

            foreach (MergeChangeInfo mergeChangeInfo in category.GetChanges())
            {
                if (CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true)
                    continue;

                result++;
            }

            return result;
        }

        /// <summary>
        /// Moved and FsProtectionChanged changes count as merges here even though
        /// GetChangesToApplySummary does not add them to any total.
        /// </summary>
        static bool HasAutomaticMerges(MergeChangesTree mergeChangesTree)
        {
            return CategoryHasItems(mergeChangesTree, MergeChangesCategory.Type.Changed) ||
                CategoryHasItems(mergeChangesTree, MergeChangesCategory.Type.Added) ||
                CategoryHasItems(mergeChangesTree, MergeChangesCategory.Type.Moved) ||
                CategoryHasItems(mergeChangesTree, MergeChangesCategory.Type.Deleted) ||
                CategoryHasItems(mergeChangesTree, MergeChangesCategory.Type.FsProtectionChanged);
        }

        /// <summary>
        /// In a checkable tree it returns at the first checked change instead of counting them all;
        /// an unchecked category counts as empty.
        /// </summary>
        static bool CategoryHasItems(
            MergeChangesTree mergeChangesTree,
            MergeChangesCategory.Type type)
        {
            MergeChangesCategory category =
                mergeChangesTree.GetCategory(type);

            if (category == null)
                return false;

            if (!mergeChangesTree.IsCheckable())
                return category.GetChildrenCount() > 0;

            foreach (MergeChangeInfo mergeChangeInfo in category.GetChanges())
            {
                if (CheckableItems.GetIsCheckedValue(mergeChangeInfo) != true)
                    continue;

                return true;
            }

            return false;
        }
    }
}
