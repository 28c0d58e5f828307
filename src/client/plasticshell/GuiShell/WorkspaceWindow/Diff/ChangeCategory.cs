/*
 * A tree node holding the ClientDiffInfo entries of one category, optionally under a
 * CategoryGroup. It keeps a full list plus a filtered list that takes its place while a filter is
 * active. Child access, counts, sorting and header text all read the visible list. mDiffsHash maps
 * each visible entry to its index so that GetChildPosition is a dictionary lookup. It is rebuilt
 * after each sort and filter change, but not by AddDiffViewEntry or RemoveDiffAt, which change
 * only the full list.
 */
using System;
using System.Collections.Generic;

using Codice.Utils;
using PlasticGui;
using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class ChangeCategory : IDiffCategory, ITreeViewNode, IPlasticTreeNode, IPlasticTreeNodeKey
    {
        public ChangeCategoryType Type { get { return mType; } }
        public string CategoryName { get { return mCategoryName; } }

        /// <summary>
        /// Creates a category with no parent. GetKey then uses only the type.
        /// </summary>
        public ChangeCategory(string categoryName, ChangeCategoryType type) :
            this(null, categoryName, type)
        {
        }

        public ChangeCategory(CategoryGroup parent, string categoryName, ChangeCategoryType type)
        {
            mParent = parent;
            mCategoryName = categoryName;
            mType = type;
            mDiffs = new List<ClientDiffInfo>();
            mFilteredDiffs = null;
            mDiffsHash = new Dictionary<ClientDiffInfo, int>();
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetChildrenCount();
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return GetCurrentDiffs();
        }

        public ITreeViewNode GetParent()
        {
            return mParent;
        }

        public int GetChildrenCount()
        {
            return GetCurrentDiffs().Count;
        }

        public ITreeViewNode GetChild(int position)
        {
            return GetCurrentDiffs()[position];
        }

        public int GetChildPosition(ITreeViewNode child)
        {
            // Throws KeyNotFoundException for an entry not in the hash, such as one added after
            // the last rebuild or one hidden by the filter.
            return mDiffsHash[(ClientDiffInfo)child];
        }

        public void AddDiffViewEntry(Codice.CM.Common.DiffViewEntry diffViewEntry)
        {
            // Appends to the full list only. The filtered list, ordering and position hash stay as
            // they were until the next filter or sort.
            mDiffs.Add(new ClientDiffInfo(this, new DiffWithMount(
                diffViewEntry.MountPointWithPath, diffViewEntry.Difference)));
        }

        public void SortChildren(IComparer<ClientDiffInfo> comparer)
        {
            // Sorts the visible list in place. While filtered, mDiffs keeps its previous order.
            GetCurrentDiffs().Sort(comparer);

            UpdateHash();
        }

        public void ApplyFilter(Filter filter, List<string> columnNames)
        {
            if (filter.IsEmpty)
            {
                mFilteredDiffs = null;
                UpdateHash();
                return;
            }

            mFilteredDiffs = new List<ClientDiffInfo>();
            foreach (ClientDiffInfo diff in mDiffs)
            {
                // Each entry is tested through its IFilterableRow column texts for the given
                // column names.
                if (filter.IsMatch(diff, columnNames))
                    mFilteredDiffs.Add(diff);
            }
            UpdateHash();
        }

        public string GetHeaderText()
        {
            string headerSingular = PlasticLocalization.GetString(
                PlasticLocalization.Name.DiffCategoryHeaderSingular);

            string headerPlural = PlasticLocalization.GetString(
                PlasticLocalization.Name.DiffCategoryHeaderPlural);

            int count = GetCurrentDiffs().Count;
            // The singular format takes only the name. The plural format takes the name and the
            // visible count.
            return count == 1 ?
                string.Format(headerSingular, mCategoryName) :
                string.Format(headerPlural, mCategoryName, count);
        }

        /// <summary>
        /// The index refers to the full list, not the visible one. The filtered list and position
        /// hash are left unchanged.
        /// </summary>
        public void RemoveDiffAt(int index)
        {
            mDiffs.RemoveAt(index);
        }

        public string GetKey()
        {
            CategoryGroup parent = (CategoryGroup)this.GetParent();

            // For example, an Added category gives "Added" with no parent, and "Added:" followed
            // by the group's header text with one.
            if (parent == null)
                return this.Type.ToString();

            return string.Format(
                "{0}:{1}",
                this.Type.ToString(), parent.GetKey());
        }

        List<ClientDiffInfo> GetCurrentDiffs()
        {
            if (mFilteredDiffs != null)
                return mFilteredDiffs;

            return mDiffs;
        }

        void UpdateHash()
        {
            int i = 0;

            mDiffsHash.Clear();

            foreach (ClientDiffInfo clientDiffInfo in GetCurrentDiffs())
            {
                // Dictionary.Add throws if the same entry object appears twice in the visible
                // list.
                mDiffsHash.Add(clientDiffInfo, i++);
            }
        }

        /// <summary>
        /// The full list of entries, in insertion order until sorted.
        /// </summary>
        List<ClientDiffInfo> mDiffs;
        /// <summary>
        /// Null while no filter is active. Otherwise it holds the matching subset of mDiffs.
        /// </summary>
        List<ClientDiffInfo> mFilteredDiffs;
        /// <summary>
        /// Entry-to-index map for the visible list, valid only as of the last UpdateHash.
        /// </summary>
        Dictionary<ClientDiffInfo, int> mDiffsHash;

        string mCategoryName;
        ChangeCategoryType mType;

        CategoryGroup mParent;
    }
}
