/*
 * A root tree node that groups diff entries into ChangeCategory children, one per difference
 * status. AddDiff creates a category the first time a status appears, naming and typing it from
 * the merge change type. It then keeps the list ordered by category type. ApplyFilter pushes the
 * filter into each category. When the filter is not empty, it also keeps a separate list of the
 * categories that still have matches. Child access, counts and header text read that filtered list
 * while it exists, and the full list otherwise.
 */
using System;
using System.Collections.Generic;

using Codice.CM.Common.Merge;
using Codice.Utils;
using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class CategoryGroup : IDiffCategory, ITreeViewNode, IPlasticTreeNode, IPlasticTreeNodeKey
    {
        /// <summary>
        /// Returns the live visible list itself, not a snapshot.
        /// </summary>
        public List<ChangeCategory> Children { get { return GetCurrentCategories(); } }

        public string CategoryName { get { return mCategoryName; } }
        public enum Type
        {
            MergeCategory,
            RefactorGroup
        };

        public Type CategoryType { get { return mType; } }

        public CategoryGroup(string categoryName, Type type)
        {
            mCategoryName = categoryName;
            mType = type;
            mCategoriesHash = new Dictionary<Difference.DiffNodeStatus, ChangeCategory>();
            mCategories = new List<ChangeCategory>();
            mFilteredCategories = null;
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetChildrenCount();
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return null;
        }

        /// <summary>
        /// Builds a new list on each call from whichever list is currently visible.
        /// </summary>
        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            List<IPlasticTreeNode> result = new List<IPlasticTreeNode>();

            foreach (ChangeCategory category in GetCurrentCategories())
                result.Add(category);

            return result;
        }

        public ITreeViewNode GetParent()
        {
            return null;
        }

        public int GetChildrenCount()
        {
            return GetCurrentCategories().Count;
        }

        public ITreeViewNode GetChild(int position)
        {
            // Positions index the visible list, so they shift when a filter hides categories.
            return GetCurrentCategories()[position];
        }

        public int GetChildPosition(ITreeViewNode child)
        {
            // The cast throws if child is not a ChangeCategory. A category hidden by the filter
            // gives -1.
            return GetCurrentCategories().IndexOf((ChangeCategory)child);
        }

        /// <summary>
        /// Entries are grouped by difference status, not by the type argument. The type only names
        /// and types a category when it is first created. A later entry with the same status but a
        /// different change type joins that existing category.
        /// </summary>
        public void AddDiff(Codice.CM.Common.DiffViewEntry diffViewEntry, Codice.CM.Common.MergeChangeType type)
        {
            ChangeCategory category;

            if (!mCategoriesHash.TryGetValue(diffViewEntry.Difference.Status, out category))
            {
                category = new ChangeCategory(
                    this, GetCategoryName(type), GetDiffType(type));

                mCategoriesHash.Add(diffViewEntry.Difference.Status, category);
                mCategories.Add(category);
                // Re-sorting after each insert keeps mCategories in ChangeCategoryType order.
                // mFilteredCategories is not touched here, so while a filter is active a new
                // category stays out of the visible list until ApplyFilter runs again.
                mCategories.Sort(new ChangeCategoryComparer());
            }

            category.AddDiffViewEntry(diffViewEntry);
        }

        /// <summary>
        /// Appends without sorting and without an entry in mCategoriesHash, so AddDiff never routes
        /// diffs into a category added this way.
        /// </summary>
        public void AddCategory(ChangeCategory category)
        {
            mCategories.Add(category);
        }

        /// <summary>
        /// Sorts every category, including ones hidden by the filter. Each one sorts its own
        /// visible entries.
        /// </summary>
        public void SortChildren(IComparer<ClientDiffInfo> comparer)
        {
            foreach (ChangeCategory category in mCategories)
            {
                category.SortChildren(comparer);
            }
        }

        public void ApplyFilter(Filter filter, List<string> columnNames)
        {
            // The empty filter is still passed down so that each category drops its own filtered
            // list too.
            if (filter.IsEmpty)
            {
                mFilteredCategories = null;
                foreach (ChangeCategory category in mCategories)
                {
                    category.ApplyFilter(filter, columnNames);
                }
                return;
            }

            mFilteredCategories = new List<ChangeCategory>();
            foreach (ChangeCategory category in mCategories)
            {
                category.ApplyFilter(filter, columnNames);
                // A category stays visible only if at least one of its diffs matched. For example,
                // categories with 2, 0 and 5 matches leave two visible categories.
                if (category.GetChildrenCount() > 0)
                    mFilteredCategories.Add(category);
            }
        }

        public string GetHeaderText()
        {
            // Counts only visible diffs. With a count of 1 the singular text is used. With a count
            // of 4, the plural text keeps its "{0}" placeholder and string.Format fills in 4.
            int count = GetDiffsCount();
            string category = count == 1 ?
                GetCategoryNameSingular() : string.Format(GetCategoryNamePlural(), count);

            // Refactor groups show the count text alone. Merge categories wrap it in a further
            // localized string.
            if (mType == Type.RefactorGroup)
                return category;

            return PlasticLocalization.GetString(
                PlasticLocalization.Name.MergeDiffCategory, category);
        }

        /// <summary>
        /// The key is the header text, so it includes the diff count and changes whenever entries
        /// are added or filtered.
        /// </summary>
        public string GetKey()
        {
            return GetHeaderText();
        }

        string GetCategoryNameSingular()
        {
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.DiffCategoryHeaderSingular, mCategoryName);
        }

        string GetCategoryNamePlural()
        {
            // Passes "{0}" literally so that the localized plural text keeps a slot for
            // GetHeaderText to fill with the count.
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.DiffCategoryHeaderPlural, mCategoryName, "{0}");
        }

        List<ChangeCategory> GetCurrentCategories()
        {
            if (mFilteredCategories != null)
                return mFilteredCategories;

            return mCategories;
        }

        int GetDiffsCount()
        {
            int result = 0;

            foreach (ChangeCategory category in GetCurrentCategories())
            {
                result += category.GetChildrenCount();
            }

            return result;
        }

        /// <summary>
        /// AddedInOthers shares the Added name. Any other type gives an empty name.
        /// </summary>
        string GetCategoryName(Codice.CM.Common.MergeChangeType type)
        {
            switch (type)
            {
                case Codice.CM.Common.MergeChangeType.Added:
                case Codice.CM.Common.MergeChangeType.AddedInOthers:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.AddedMergeDiffCategory);
                case Codice.CM.Common.MergeChangeType.Deleted:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.DeletedMergeDiffCategory);
                case Codice.CM.Common.MergeChangeType.Merged:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MergedMergeDiffCategory);
                case Codice.CM.Common.MergeChangeType.Moved:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.MovedMergeDiffCategory);
                case Codice.CM.Common.MergeChangeType.Changed:
                    return PlasticLocalization.GetString(
                        PlasticLocalization.Name.ReplacedMergeDiffCategory);
            }
            return string.Empty;
        }

        /// <summary>
        /// Types not listed fall back to Changed.
        /// </summary>
        ChangeCategoryType GetDiffType(Codice.CM.Common.MergeChangeType type)
        {
            switch (type)
            {
                case Codice.CM.Common.MergeChangeType.Added:
                case Codice.CM.Common.MergeChangeType.AddedInOthers:
                    return ChangeCategoryType.Added;
                case Codice.CM.Common.MergeChangeType.Deleted:
                    return ChangeCategoryType.Deleted;
                case Codice.CM.Common.MergeChangeType.Merged:
                    return ChangeCategoryType.Merged;
                case Codice.CM.Common.MergeChangeType.Moved:
                    return ChangeCategoryType.Moved;
                case Codice.CM.Common.MergeChangeType.Changed:
                    return ChangeCategoryType.Changed;
            }
            return ChangeCategoryType.Changed;
        }

        /// <summary>
        /// Maps each difference status to its category so that AddDiff finds an existing category
        /// without scanning the list.
        /// </summary>
        Dictionary<Difference.DiffNodeStatus, ChangeCategory> mCategoriesHash;
        List<ChangeCategory> mCategories;
        /// <summary>
        /// Null while no filter is active. Otherwise it holds the categories with at least one
        /// match.
        /// </summary>
        List<ChangeCategory> mFilteredCategories;

        readonly string mCategoryName;
        readonly Type mType;
    }
}
