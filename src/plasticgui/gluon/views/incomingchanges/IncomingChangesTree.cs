/*
 * Builds the incoming changes tree from per-mount out-of-date items and file conflicts, groups the
 * items into categories, and sorts each category on request. A category is added only when it has
 * items, in a fixed order: conflicts, changed, moved, deleted, added. Every item shares the same
 * CheckedStateManager and is linked to its category in both directions through SetCategory and
 * SetChanges. Sort chooses an ordinal comparer for categories above 10000 items and the path
 * sorter otherwise, reusing one instance of each.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common.Mount;
using Codice.LogWrapper;
using Codice.CM.Common.Update.Partial;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Partial;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public class IncomingChangesTree : IPlasticTree
    {
         /// <summary>
         /// Private, so trees come only from the static factories.
         /// </summary>
         private IncomingChangesTree()
        {
        }

        public bool IsEmpty()
        {
            return mCategories.Count == 0;
        }

        public List<IncomingChangeCategory> GetNodes()
        {
            return mCategories;
        }

        public void Sort(string key, bool bAscending)
        {
            int startTimeMilliseconds = Environment.TickCount;

            foreach (IncomingChangeCategory incomingChangeCategory in mCategories)
            {
                // For example, a category of 12000 changes uses the ordinal comparer, while one of
                // exactly 10000 uses the standard comparer, because the test is strictly greater.
                IComparer<IncomingChangeInfo> comparer =
                    incomingChangeCategory.GetChildrenCount() > LARGE_SET_SIZE_ITEMS ?
                        GetFastComparer(key, bAscending) :
                        GetStandardComparer(key, bAscending);

                incomingChangeCategory.SortChildren(comparer);
            }

            // The elapsed milliseconds come from the difference between two Environment.TickCount
            // readings.
            mLog.DebugFormat("Incoming changes view sorted ({0}) in {1} ms.",
                key, Environment.TickCount - startTimeMilliseconds);
        }

        public static IncomingChangesTree BuildEmptyForTesting()
        {
            return new IncomingChangesTree();
        }

        public static IncomingChangesTree BuildIncomingChangeCategories(
            CheckedStateManager checkedStateManager,
            List<OutOfDateItemsByMount> outOfDateItemsByMountList,
            List<GluonFileConflict> fileConflicts)
        {
            var addedList = new List<IncomingChangeInfo>();
            var changedList = new List<IncomingChangeInfo>();
            var deletedList = new List<IncomingChangeInfo>();
            var movedList = new List<IncomingChangeInfo>();

            // Items from every mount are appended to shared lists, so a single category spans all
            // mounts.
            foreach (OutOfDateItemsByMount wkUpdate in outOfDateItemsByMountList)
            {
                FillIncomingChangesList(checkedStateManager, wkUpdate.Mount, wkUpdate.Added, addedList);

                FillIncomingChangesList(checkedStateManager, wkUpdate.Mount, wkUpdate.Deleted, deletedList);

                FillIncomingChangesList(checkedStateManager, wkUpdate.Mount, wkUpdate.Moved, movedList);

                FillIncomingChangesList(checkedStateManager, wkUpdate.Mount, wkUpdate.Changed, changedList);
            }

            var result = new IncomingChangesTree();

            // Conflicts are added first, so they head the tree.
            if (fileConflicts.Count > 0)
            {
                result.mCategories.Add(
                    BuildIncomingChangeCategory(
                        BuildIncomingChangesFromConflicts(checkedStateManager, fileConflicts),
                        PlasticLocalization.Name.MergeFileChangesInConflictForIncomingViewCategory,
                        IncomingChangeCategory.Type.Conflicted));
            }

            if (changedList.Count > 0)
            {
                result.mCategories.Add(
                    BuildIncomingChangeCategory(
                        changedList,
                        PlasticLocalization.Name.MergeChangesMadeInSourceOfMergeForIncomingViewCategory,
                        IncomingChangeCategory.Type.Changed));
            }

            if (movedList.Count > 0)
            {
                result.mCategories.Add(
                    BuildIncomingChangeCategory(
                        movedList,
                        PlasticLocalization.Name.MergeMovesToApplyCategory,
                        IncomingChangeCategory.Type.Moved));
            }

            if (deletedList.Count > 0)
            {
                result.mCategories.Add(
                    BuildIncomingChangeCategory(
                        deletedList,
                        PlasticLocalization.Name.MergeDeletesToApplyCategory,
                        IncomingChangeCategory.Type.Deleted));
            }

            if (addedList.Count > 0)
            {
                result.mCategories.Add(
                    BuildIncomingChangeCategory(
                        addedList,
                        PlasticLocalization.Name.MergeNewItemsToDownloadCategory,
                        IncomingChangeCategory.Type.Added));
            }

            return result;
        }

        int IPlasticTree.GetNodesCount()
        {
            return mCategories.Count;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTree.GetNodes()
        {
            return mCategories;
        }

        public void Filter(Filter filter, List<string> columnNames)
        {
        }

        IncomingChangeInfoComparer GetStandardComparer(string key, bool bAscending)
        {
            // Created once and kept. Each call resets its key and direction through SetupSorting.
            if (mStandardComparer == null)
                mStandardComparer = IncomingChangeInfoComparer.Build();

            mStandardComparer.SetupSorting(key, bAscending);
            return mStandardComparer;
        }

        IncomingChangeInfoComparer GetFastComparer(string key, bool bAscending)
        {
            if (mFastComparer == null)
                mFastComparer = IncomingChangeInfoComparer.BuildWithFastTextComparer();

            mFastComparer.SetupSorting(key, bAscending);
            return mFastComparer;
        }

        IncomingChangeInfoComparer mStandardComparer;
        IncomingChangeInfoComparer mFastComparer;

        static IncomingChangeCategory BuildIncomingChangeCategory(
            List<IncomingChangeInfo> changes,
            PlasticLocalization.Name categoryName,
            IncomingChangeCategory.Type categoryType)
        {
            var newCategory = new IncomingChangeCategory(
                PlasticLocalization.GetString(categoryName), categoryType);

            // Each item's parent is set, and the list object itself then becomes the category's
            // list, so later sorting reorders it in place.
            foreach (IncomingChangeInfo change in changes)
                change.SetCategory(newCategory);

            newCategory.SetChanges(changes);
            return newCategory;
        }

        static List<IncomingChangeInfo> BuildIncomingChangesFromConflicts(
            CheckedStateManager checkedStateManager,
            List<GluonFileConflict> conflicts)
        {
            var changes = new List<IncomingChangeInfo>();
            foreach (GluonFileConflict conflict in conflicts)
            {
                changes.Add(new IncomingChangeInfo(conflict, checkedStateManager));
            }
            return changes;
        }

        static void FillIncomingChangesList<T>(
            CheckedStateManager checkedStateManager,
            MountPointWithPath mount,
            List<T> differences,
            List<IncomingChangeInfo> changes) where T: Difference
        {
            foreach (T diff in differences)
            {
                // Xlink differences are skipped and never become items in the tree.
                if (diff is DiffXlinkChanged)
                    continue;

                changes.Add(new IncomingChangeInfo(
                    mount, diff, checkedStateManager));
            }
        }

        List<IncomingChangeCategory> mCategories = new List<IncomingChangeCategory>();

        /// <summary>
        /// Above this many items in a category, Sort uses the ordinal comparer.
        /// </summary>
        const int LARGE_SET_SIZE_ITEMS = 10000;

        static readonly ILog mLog = LogManager.GetLogger("IncomingChangesTree");
    }
}
