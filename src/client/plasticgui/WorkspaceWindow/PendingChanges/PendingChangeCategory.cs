/*
 * Top-level category node (added, changed, deleted or moved) in the pending changes tree, grouping
 * PendingChangeInfo children. It keeps the full child list and an optional filtered list; queries,
 * sorting and checking work on the filtered list when it exists and on the full list otherwise.
 * The checked count is cached with -1 meaning stale: SetChildren, ApplyFilter and a category-wide
 * check reset it, and single toggles adjust it only while it is valid.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    /// <summary>
    /// GetParent returns null, so a category is always a root node of the tree.
    /// </summary>
    public class PendingChangeCategory :
        IPendingChangesNode,
        ICheckablePlasticTreeCategory,
        IPlasticTreeNode,
        IPlasticTreeNodeKey
    {
        /// <summary>
        /// Category kind; also the node key through ToString, so each kind yields a distinct key.
        /// </summary>
        public enum Type
        {
            Added,
            Changed,
            Deleted,
            Moved
        }

        public PendingChangeCategory(Type type)
        {
            mType = type;
        }

        /// <summary>
        /// Replaces the children and drops any filter and cached count, so a filter applied earlier
        /// must be applied again.
        /// </summary>
        public void SetChildren(List<PendingChangeInfo> children)
        {
            mChildren = children;
            mFilteredChildren = null;
            mCheckedChangesCount = -1;
        }

        /// <summary>
        /// Key is the enum name, e.g. "Moved", unique per category kind.
        /// </summary>
        public string GetKey()
        {
            return mType.ToString();
        }

        /// <summary>
        /// Header combines the localized category name, the checked count and the total count from
        /// CheckableItems; reading it fills the count cache when stale.
        /// </summary>
        public string GetHeaderText()
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.PendingChangesCategoryHeader,
                GetCategoryName(mType),
                GetCheckedChangesCount(),
                CheckableItems.GetChangesCount(this));
        }

        public int GetChildrenCount()
        {
            // Counts visible children only, i.e. the filtered list when a filter is active.
            return GetCurrentChildren().Count;
        }

        /// <summary>
        /// Incremental update, +1 when checked and -1 otherwise, skipped while stale because the
        /// next read recomputes anyway; e.g. cached 3 and one child checked gives 4.
        /// </summary>
        public void UpdateCheckedChangesCount(bool isChecked)
        {
            if (mCheckedChangesCount == -1)
                return;

            mCheckedChangesCount += isChecked ? 1 : -1;
        }

        public int GetCheckedChangesCount()
        {
            // Valid cache is returned as is; otherwise the sum of each visible child's own checked
            // count is stored and returned.
            if (mCheckedChangesCount != -1)
                return mCheckedChangesCount;

            mCheckedChangesCount = 0;
            foreach (PendingChangeInfo child in GetCurrentChildren())
                mCheckedChangesCount += child.GetCheckedChangesCount();

            return mCheckedChangesCount;
        }

        public void SortChildren(IComparer<PendingChangeInfo> comparer)
        {
            // Sorts the visible list in place, then each child recursively; with a filter active,
            // the order of the full list is left as it was.
            GetCurrentChildren().Sort(comparer);

            foreach (PendingChangeInfo child in GetCurrentChildren())
                child.SortChildren(comparer);
        }

        public void ApplyFilter(Filter filter, List<string> columnNames)
        {
            // Any filter change can alter the visible set, so the checked count is marked stale.
            mCheckedChangesCount = -1;

            // An empty filter removes the filtered list but is still passed to every child so each
            // child refreshes its own filtering.
            if (filter.IsEmpty)
            {
                mFilteredChildren = null;
                foreach (PendingChangeInfo child in mChildren)
                    child.ApplyFilter(filter, columnNames);
                return;
            }

            mFilteredChildren = new List<PendingChangeInfo>();
            foreach (PendingChangeInfo child in mChildren)
            {
                // The child is filtered first so that its child count below is read after its own
                // filtering.
                child.ApplyFilter(filter, columnNames);

                // A child stays when some of its descendants survive filtering or when it matches
                // the filter itself.
                if (child.GetChildrenCount() > 0 || child.MatchesFilter(filter, columnNames))
                    mFilteredChildren.Add(child);
            }
        }

        /// <summary>
        /// Flattens the changes of visible children only, in their current order.
        /// </summary>
        public List<PendingChangeInfo> GetCurrentChanges()
        {
            List<PendingChangeInfo> result = new List<PendingChangeInfo>();

            foreach (PendingChangeInfo child in GetCurrentChildren())
                result.AddRange(child.GetCurrentChanges());

            return result;
        }

        /// <summary>
        /// Concatenates each visible child's candidates; duplicates across children are kept.
        /// </summary>
        public List<ChangeInfo> GetDependenciesCandidates(
            HashSet<ChangeInfo> indexedSelectedChanges, bool bExcludePrivates)
        {
            List<ChangeInfo> result = new List<ChangeInfo>();

            foreach (PendingChangeInfo child in GetCurrentChildren())
                result.AddRange(child.GetDependenciesCandidates(indexedSelectedChanges, bExcludePrivates));

            return result;
        }

        public void GetCheckedChanges(
            bool bExcludePrivates,
            out List<ChangeInfo> changes,
            out List<ChangeInfo> dependenciesCandidates)
        {
            // Both out lists are always non-null, and empty when nothing is checked.
            changes = new List<ChangeInfo>();
            dependenciesCandidates = new List<ChangeInfo>();

            foreach (PendingChangeInfo child in GetCurrentChildren())
            {
                List<ChangeInfo> childChanges;
                List<ChangeInfo> childDependenciesCandidates;
                child.GetCheckedChanges(bExcludePrivates, out childChanges, out childDependenciesCandidates);

                changes.AddRange(childChanges);
                dependenciesCandidates.AddRange(childDependenciesCandidates);
            }
        }

        /// <summary>
        /// Returns the unfiltered list, unlike GetChildren, which honours the filter.
        /// </summary>
        IEnumerable<IPendingChangesNode> IPendingChangesNode.GetAllChildren()
        {
            return mChildren;
        }

        /// <summary>
        /// Pushes the checked state to every visible child, then marks the count stale so the next
        /// read recomputes it.
        /// </summary>
        void ICheckablePlasticTreeCategory.UpdateCheckedState(bool isChecked)
        {
            foreach (PendingChangeInfo child in GetCurrentChildren())
                ((ICheckablePlasticTreeNode)child).UpdateCheckedState(isChecked);

            mCheckedChangesCount = -1;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return null;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return GetCurrentChildren();
        }

        /// <summary>
        /// Single switch between filtered and full list; every child access except GetAllChildren
        /// and ApplyFilter goes through it.
        /// </summary>
        List<PendingChangeInfo> GetCurrentChildren()
        {
            return mFilteredChildren != null ? mFilteredChildren : mChildren;
        }

        /// <summary>
        /// Moved, and any value not listed above, use the moved category name.
        /// </summary>
        static string GetCategoryName(Type type)
        {
            switch (type)
            {
                case Type.Added:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.PendingChangesAddedCategory);
                case Type.Changed:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.PendingChangesChangedCategory);
                case Type.Deleted:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.PendingChangesDeletedCategory);
                default:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.PendingChangesMovedCategory);
            }
        }

        /// <summary>
        /// -1 means not yet computed or invalidated.
        /// </summary>
        int mCheckedChangesCount = -1;
        List<PendingChangeInfo> mChildren = new List<PendingChangeInfo>();
        /// <summary>
        /// null means no filter is active.
        /// </summary>
        List<PendingChangeInfo> mFilteredChildren;

        readonly Type mType;
    }
}
