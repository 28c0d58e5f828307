/*
 * Groups the incoming changes of one kind under a root node of the tree that parents
 * IncomingChangeInfo leaves and reports how many of them are checked. It caches that checked
 * count, with -1 meaning unknown, and GetCheckedChangesCount rebuilds it by asking each child's
 * IsChecked. A bulk UpdateCheckedState sets the cache to -1 while it pushes the state to each
 * child, so the per-child callbacks into UpdateCheckedElementsCount are ignored, and then sets the
 * count outright. SetChanges must run before counting, sorting or building header text, because
 * mChanges has no initial list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Codice.CM.Common.Merge;
using Codice.CM.Common.Partial;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.IncomingChanges
{
    public class IncomingChangeCategory : ICheckablePlasticTreeCategory
    {
        /// <summary>
        /// The enum name doubles as the category key: GetKey returns it, and
        /// IncomingChangeInfo.GetKey appends it after the item's path.
        /// </summary>
        public enum Type
        {
            None,
            Conflicted,
            Changed,
            Moved,
            Deleted,
            Added
        }

        public IncomingChangeCategory.Type CategoryType { get { return mType; } }
        public string CategoryName { get { return mCategoryName; } }

        public IncomingChangeCategory(
            string categoryName,
            IncomingChangeCategory.Type type)
        {
            mCategoryName = categoryName;
            mType = type;
        }

        public int GetChildrenCount()
        {
            // Needs SetChanges to have been called, since mChanges starts out null.
            return GetChanges().Count;
        }

        public string GetCheckedChangesText()
        {
            // Passes the checked count and then the total count to the localized format.
            return string.Format(
                PlasticLocalization.GetString(PlasticLocalization.Name.ItemsSelected),
                GetCheckedChangesCount(), GetChildrenCount());
        }

        public List<IncomingChangeInfo> GetChanges()
        {
            return mChanges;
        }

        public void SetChanges(List<IncomingChangeInfo> changes)
        {
            mChanges = changes;
        }

        public void SortChildren(IComparer<IncomingChangeInfo> comparer)
        {
            // Sorts a copy, then refills the same list object rather than replacing it, so the
            // list handed to SetChanges also takes on the new order.
            IncomingChangeInfo[] sortedItems = Sorter.MergeSort(mChanges.ToArray(), comparer);
            mChanges.Clear();
            mChanges.AddRange(sortedItems);
        }

        public void UpdateCheckedState(bool isChecked)
        {
            // Marking the count unknown first makes UpdateCheckedElementsCount ignore each child's
            // callback during the loop, so a changed child is not counted again on top of the
            // value set below.
            mCheckedElementsCount = -1;

            foreach (IncomingChangeInfo change in mChanges)
            {
                ((ICheckablePlasticTreeNode)change).UpdateCheckedState(isChecked);
            }

            // The count is then set outright: every child when checking, zero when clearing.
            if (isChecked)
            {
                mCheckedElementsCount = mChanges.Count;
                return;
            }

            mCheckedElementsCount = 0;
        }

        public string GetHeaderText()
        {
            int changesCount = GetChildrenCount();

            // For example, 3 changes of which 1 is checked use the plural format and give the
            // category name followed by that text in parentheses. The singular format is chosen
            // only when the category holds exactly one change.
            return string.Format(
                CATEGORY_HEADER_FORMAT,
                mCategoryName,
                string.Format(
                    changesCount == 1 ?
                        PlasticLocalization.GetString(PlasticLocalization.Name.ItemsSelectedForGluonSingular) :
                        PlasticLocalization.GetString(PlasticLocalization.Name.ItemsSelectedForGluonPlural),
                    GetCheckedChangesCount(),
                    changesCount));
        }

        public string GetKey()
        {
            return mType.ToString();
        }

        /// <summary>
        /// A child calls this when its checked state changed. It moves the cached count by one, or
        /// does nothing while the count is -1, since the next read will recount it.
        /// </summary>
        internal void UpdateCheckedElementsCount(bool isChecked)
        {
            if (mCheckedElementsCount == -1)
                return;

            if (isChecked)
            {
                mCheckedElementsCount++;
                return;
            }

            mCheckedElementsCount--;
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetChildrenCount();
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            // Categories are roots of the tree, so they have no parent.
            return null;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            List<IPlasticTreeNode> children = new List<IPlasticTreeNode>();

            foreach (IncomingChangeInfo change in GetChanges())
                children.Add(change);

            return children;
        }

        void ICheckablePlasticTreeCategory.UpdateCheckedState(bool isChecked)
        {
            UpdateCheckedState(isChecked);
        }

        string ICheckablePlasticTreeCategory.GetHeaderText()
        {
            return GetHeaderText();
        }

        int ICheckablePlasticTreeCategory.GetCheckedChangesCount()
        {
            return GetCheckedChangesCount();
        }

        /// <summary>
        /// Recounts only when the cache is -1. Only an explicit false is skipped, so a child whose
        /// IsChecked returns null counts as checked. For example, children returning true, null and
        /// false give 2.
        /// </summary>
        int GetCheckedChangesCount()
        {
            if (mCheckedElementsCount != -1)
                return mCheckedElementsCount;

            mCheckedElementsCount = 0;

            foreach (IncomingChangeInfo change in mChanges)
            {
                bool? bValue = ((ICheckablePlasticTreeNode)change).IsChecked();

                if (bValue == false)
                    continue;

                mCheckedElementsCount++;
            }

            return mCheckedElementsCount;
        }

        List<IncomingChangeInfo> mChanges;
        /// <summary>
        /// -1 marks the count as unknown until the next GetCheckedChangesCount.
        /// </summary>
        int mCheckedElementsCount = -1;

        readonly string mCategoryName;
        readonly IncomingChangeCategory.Type mType;

        /// <summary>
        /// The category name, followed by the checked summary in parentheses.
        /// </summary>
        const string CATEGORY_HEADER_FORMAT = "{0} ({1})";
    }
}
