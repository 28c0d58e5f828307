/*
 * Groups the merge rows of one category, such as moves or file conflicts, as a checkable tree node
 * and builds its header text with a cached count of checked rows. The constructor takes the
 * caller's list and sets itself as the parent of each row. ApplyFilter may then swap in a filtered
 * list, and GetChanges, sorting, child enumeration and counting all act on whichever list is
 * current. The checked count is -1 while unknown. Rows nudge it up or down one at a time,
 * filtering and whole-category checks reset it, and GetCheckedChangesCount recounts on demand.
 */
using System.Collections.Generic;

using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeChangesCategory : ICheckablePlasticTreeCategory
    {
        public enum Type
        {
            None, DirectoryConflicts, FileConflicts, Changed,
            FsProtectionChanged, Moved, Deleted, Added,
            DiscardedConflicts
        }

        public Type CategoryType { get { return mType; } }

        readonly string mCategoryName;
        readonly string mChildrenCountText;

        readonly bool mbIsIncomingMerge;
        readonly Type mType;
        readonly bool mIsCheckeable;

        /// <summary>
        /// Null when no filter is active; otherwise holds the matching subset of mChanges in their
        /// original order.
        /// </summary>
        List<MergeChangeInfo> mFilteredChanges;
        /// <summary>
        /// The constructor replaces this initializer with the caller's list reference, so later
        /// changes made through GetChanges act on that same list.
        /// </summary>
        readonly List<MergeChangeInfo> mChanges = new List<MergeChangeInfo>();

        /// <summary>
        /// A value of -1 means the count is unknown and must be recomputed by
        /// GetCheckedChangesCount.
        /// </summary>
        int mCheckedElementsCount = -1;

        public MergeChangesCategory(
            Type type,
            bool isIncomingMerge,
            List<MergeChangeInfo> changes,
            bool isCheckeable)
        {
            mType = type;
            mChanges = changes;
            mbIsIncomingMerge = isIncomingMerge;
            mIsCheckeable = isCheckeable;

            foreach (MergeChangeInfo change in mChanges)
                change.SetParent(this);

            mCategoryName = GetCategoryNameString(type, isIncomingMerge);
            // The count text uses the full list at construction time and is not updated when a
            // filter changes the visible rows.
            mChildrenCountText = GetChildrenCountTextString(changes.Count);
        }

        public int GetChildrenCount()
        {
            return GetChanges().Count;
        }

        public string GetHeaderText()
        {
            // A category that is not checkable passes -1 instead of computing a checked count.
            return GetHeaderTextString(
                    mType,
                    mbIsIncomingMerge,
                    GetChildrenCount(),
                    mIsCheckeable ? GetCheckedChangesCount() : -1);
        }

        public string GetCategoryName()
        {
            return mCategoryName;
        }

        public string GetChildrenCountText()
        {
            return mChildrenCountText;
        }

        public List<MergeChangeInfo> GetChanges()
        {
            if (mFilteredChanges != null)
                return mFilteredChanges;

            return mChanges;
        }

        public void SortChildren(IComparer<MergeChangeInfo> comparer)
        {
            // Sorting replaces the contents of the current list in place. Under a filter, only the
            // visible rows are reordered and mChanges keeps its order.
            MergeChangeInfo[] sortedChanges = Sorter.MergeSort<MergeChangeInfo>(
                GetChanges().ToArray(),
                comparer);

            GetChanges().Clear();
            GetChanges().AddRange(sortedChanges);
        }

        public string GetKey()
        {
            return CategoryType.ToString();
        }

        internal void ApplyFilter(Filter filter, List<string> columnNames)
        {
            // An empty filter drops the filtered list so every row shows again. In both branches
            // the checked count is reset, because the visible set has changed.
            if (filter.IsEmpty)
            {
                mFilteredChanges = null;
                mCheckedElementsCount = -1;
                return;
            }

            mFilteredChanges = new List<MergeChangeInfo>();

            foreach (MergeChangeInfo mergeChange in mChanges)
            {
                if (filter.IsMatch(mergeChange, columnNames))
                    mFilteredChanges.Add(mergeChange);
            }

            mCheckedElementsCount = -1;
        }

        internal void UpdateCheckedElementsCount(bool isChecked)
        {
            // While the count is unknown, single-row updates are ignored; the next recount will
            // include them.
            if (mCheckedElementsCount == -1)
                return;

            if (isChecked)
            {
                mCheckedElementsCount++;
                return;
            }

            mCheckedElementsCount--;
        }

        int GetCheckedChangesCount()
        {
            if (mCheckedElementsCount != -1)
                return mCheckedElementsCount;

            // A row is skipped only when IsChecked returns false, so a null answer counts as
            // checked. For example, three rows reporting true, null and false give 2.
            mCheckedElementsCount = 0;

            foreach (MergeChangeInfo change in GetChanges())
            {
                if (((ICheckablePlasticTreeNode)change).IsChecked() == false)
                    continue;

                mCheckedElementsCount++;
            }

            return mCheckedElementsCount;
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetChildrenCount();
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            // Categories are roots of the tree and have no parent.
            return null;
        }

        void ICheckablePlasticTreeCategory.UpdateCheckedState(bool isChecked)
        {
            // Resetting to -1 first makes each row's callback into UpdateCheckedElementsCount a
            // no-op. The count is then set directly: checking 4 visible rows gives 4, and
            // unchecking them gives 0.
            mCheckedElementsCount = -1;

            foreach (MergeChangeInfo change in GetChanges())
            {
                ((ICheckablePlasticTreeNode)change).UpdateCheckedState(isChecked);
            }

            if (isChecked)
            {
                mCheckedElementsCount = GetChanges().Count;
                return;
            }

            mCheckedElementsCount = 0;
        }

        string ICheckablePlasticTreeCategory.GetHeaderText()
        {
            return GetHeaderText();
        }

        int ICheckablePlasticTreeCategory.GetCheckedChangesCount()
        {
            return GetCheckedChangesCount();
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            // Copies the current rows into a new list typed as tree nodes, so callers get a
            // snapshot of the visible rows.
            List<IPlasticTreeNode> plasticTreeNodes = new List<IPlasticTreeNode>();

            foreach (MergeChangeInfo change in GetChanges())
                plasticTreeNodes.Add(change);

            return plasticTreeNodes;
        }

        static string GetHeaderTextString(
            Type type,
            bool isIncomingMerge,
            int currentChangesCount,
            int checkedChangesCount)
        {
            // Each category maps to its own caption, and some captions also depend on whether the
            // merge is incoming. None gives an empty string.
            switch (type)
            {
                case Type.DirectoryConflicts:
                    return MergeViewTexts.GetDirectoryStructureConflictsCaption(
                        currentChangesCount, checkedChangesCount);

                case Type.FileConflicts:
                    return MergeViewTexts.GetFileChangesInConflictCaption(
                        currentChangesCount, checkedChangesCount, isIncomingMerge);

                case Type.Changed:
                    return MergeViewTexts.GetChangesMadeInSourceOfMergeCaption(
                        currentChangesCount, checkedChangesCount, isIncomingMerge);

                case Type.FsProtectionChanged:
                    return MergeViewTexts.GetFilesystemPermissionsChangesToApply(
                        currentChangesCount, checkedChangesCount);

                case Type.Moved:
                    return MergeViewTexts.GetMovesToApplyCaption(
                        currentChangesCount, checkedChangesCount);

                case Type.Deleted:
                    return MergeViewTexts.GetDeletesToApplyCaption(
                        currentChangesCount, checkedChangesCount);

                case Type.Added:
                    return MergeViewTexts.GetNewItemsToDownloadCaption(
                        currentChangesCount, checkedChangesCount);

                case Type.DiscardedConflicts:
                    return MergeViewTexts.GetDiscardedConflictsCaption(
                        currentChangesCount, checkedChangesCount);

                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Only file conflicts and changed items have separate incoming wording; the other
        /// categories ignore the flag.
        /// </summary>
        static string GetCategoryNameString(Type type, bool isIncomingMerge)
        {
            switch (type)
            {
                case Type.DirectoryConflicts:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.ChangesWithDirectoryConflictsCategory);

                case Type.FileConflicts:
                    return isIncomingMerge ?
                        PlasticLocalization.GetString(PlasticLocalization.Name.ChangesWithFileConflictsIncomingCategory) :
                        PlasticLocalization.GetString(PlasticLocalization.Name.ChangesWithFileConflictsCategory);

                case Type.Changed:
                    return isIncomingMerge ?
                        PlasticLocalization.GetString(PlasticLocalization.Name.MergeChangesMadeInSourceCategoryIncoming) :
                        PlasticLocalization.GetString(PlasticLocalization.Name.MergeChangesMadeInSourceCategory);

                case Type.FsProtectionChanged:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeFileSystemPermissionsChangesToApplyCategory);

                case Type.Moved:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeMovesToApplyCategory);

                case Type.Deleted:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeDeletesToApplyCategory);

                case Type.Added:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeNewItemsToDownloadCategory);

                case Type.DiscardedConflicts:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergeDiscardedConflictsCategory);

                default:
                    return string.Empty;
            }
        }

        static string GetChildrenCountTextString(int changesCount)
        {
            // The localized items-count text is used as a format string, with the count as its
            // only argument.
            return string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.ItemsCount),
                changesCount);
        }
    }
}
