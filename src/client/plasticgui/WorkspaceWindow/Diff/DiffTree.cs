/*
 * Builds and serves the category tree shown in the diff view. BuildCategories turns a
 * DiffViewDifferencesSet into top-level change categories, then one group per refactor set and one
 * group per merge, stores them in mCategories and clears any active filter. GetNodes returns the
 * filtered list when a filter is active and the full list otherwise, and the IPlasticTree members
 * go through it. Sort and Filter act on every category in mCategories, so sorting also reorders
 * the children of categories the current filter hides. Sorting and filtering only have something
 * to act on once BuildCategories has run.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.Common;
using Codice.CM.Common;

using PlasticGui.Diff;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public class DiffTree : ITreeSortable, IPlasticTree
    {
        /// <summary>
        /// A non-null mFilteredCategories means a non-empty filter was applied after the last
        /// build, and it holds only the categories that kept children.
        /// </summary>
        public List<IDiffCategory> GetNodes()
        {
            if (mFilteredCategories != null)
                return mFilteredCategories;

            return mCategories;
        }

        public void Sort(string key, bool bAscending)
        {
            // One comparer instance is shared. It is re-initialized with the new key and direction
            // on every call, then handed to each category.
            IComparer<ClientDiffInfo> comparer = GetComparer(key, bAscending);

            foreach (IDiffCategory category in mCategories)
            {
                category.SortChildren(comparer);
            }
        }

        public void Filter(Filter filter, List<string> columnNames)
        {
            // An empty filter drops the filtered list but still calls ApplyFilter on each
            // category, so categories can reset whatever an earlier filter hid.
            if (filter.IsEmpty)
            {
                mFilteredCategories = null;

                foreach (IDiffCategory category in mCategories)
                {
                    category.ApplyFilter(filter, columnNames);
                }
            }
            else
            {
                // A fresh list is built on each call. Categories left empty by this filter
                // disappear from GetNodes but stay in mCategories.
                mFilteredCategories = new List<IDiffCategory>();

                foreach (IDiffCategory category in mCategories)
                {
                    category.ApplyFilter(filter, columnNames);

                    //We don't show empty categories when filtering
                    if (category.GetChildrenCount() > 0)
                        mFilteredCategories.Add(category);
                }
            }
        }

        public void BuildCategories(DiffViewDifferencesSet differencesSet, BranchResolver brResolver)
        {
            // Rebuilding replaces all categories and discards the previous filter result, because
            // that result points at the old category objects.
            mCategories = new List<IDiffCategory>();
            mFilteredCategories = null;

            // Only the top-level set passes FsProtectionChanged and a null parent. Its categories
            // come back sorted by ChangeCategoryComparer.
            List<ChangeCategory> categories = BuildCategories(
                differencesSet.Merged, differencesSet.Changed,
                differencesSet.Added, differencesSet.Moved,
                differencesSet.Deleted, differencesSet.FsProtectionChanged,
                null);

            foreach (ChangeCategory category in categories)
                mCategories.Add(category);

            // Pre-incremented in the call below, so the first refactor group is labeled with 1 and
            // the second with 2.
            int groupCount = 0;

            foreach (RefactorDifferencesSet differences in differencesSet.RefactorGroups)
            {
                CategoryGroup refactorGroup = new CategoryGroup(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.RefactorGroupNode, ++groupCount),
                    CategoryGroup.Type.RefactorGroup);

                // Refactor groups pass null for FS protection changes, so they never get that
                // category. Each group is passed as the parent of its own categories.
                List<ChangeCategory> refactorCategories = BuildCategories(
                    differences.Merged, differences.Changed,
                    differences.Added, differences.Moved,
                    differences.Deleted, null,
                    refactorGroup);

                foreach (ChangeCategory category in refactorCategories)
                    refactorGroup.AddCategory(category);

                mCategories.Add(refactorGroup);
            }

            foreach (MergedDifferenceSet mergedDifferenceSet in differencesSet.Merges)
            {
                // Merge groups are titled from the source changeset of the merge link; see
                // GetMergeString.
                string categoryName = GetMergeString(
                    mergedDifferenceSet.RepSpec,
                    brResolver,
                    mergedDifferenceSet.Link);

                CategoryGroup mergeCategoryGroup = new CategoryGroup(
                    categoryName, CategoryGroup.Type.MergeCategory);

                // Each merge list maps to a change type, added in this order: MergeAdded to
                // Merged, MergeChanged to Changed, Merged to Updated, MergeMoved to Moved,
                // MergeDeleted to Deleted.
                foreach (DiffViewEntry diff in
                    mergedDifferenceSet.MergeAdded)
                {
                    mergeCategoryGroup.AddDiff(diff, MergeChangeType.Merged);
                }

                foreach (DiffViewEntry diff in
                    mergedDifferenceSet.MergeChanged)
                {
                    mergeCategoryGroup.AddDiff(diff, MergeChangeType.Changed);
                }

                foreach (DiffViewEntry diff in
                    mergedDifferenceSet.Merged)
                {
                    mergeCategoryGroup.AddDiff(diff, MergeChangeType.Updated);
                }

                foreach (DiffViewEntry diff in
                    mergedDifferenceSet.MergeMoved)
                {
                    mergeCategoryGroup.AddDiff(diff, MergeChangeType.Moved);
                }

                foreach (DiffViewEntry diff in
                    mergedDifferenceSet.MergeDeleted)
                {
                    mergeCategoryGroup.AddDiff(diff, MergeChangeType.Deleted);
                }

                mCategories.Add(mergeCategoryGroup);
            }
        }

        /// <summary>
        /// Creates one category per non-empty list and skips empty ones. Only fsProtectionChanged
        /// may be null; the other lists have their Count read directly. The result is sorted with
        /// ChangeCategoryComparer, so the display order does not follow the order of the checks
        /// below.
        /// </summary>
        static List<ChangeCategory> BuildCategories(
            List<DiffViewEntry> merged, List<DiffViewEntry> changed,
            List<DiffViewEntry> added, List<DiffViewEntry> moved,
            List<DiffViewEntry> deleted, List<DiffViewEntry> fsProtectionChanged,
            CategoryGroup parent)
        {
            List<ChangeCategory> categories = new List<ChangeCategory>();

            if (merged.Count > 0)
                categories.Add(
                    BuildCategory(ChangeCategoryType.Merged, merged, parent));

            if (changed.Count > 0)
                categories.Add(
                    BuildCategory(ChangeCategoryType.Changed, changed, parent));

            if (added.Count > 0)
                categories.Add(
                    BuildCategory(ChangeCategoryType.Added, added, parent));

            if (moved.Count > 0)
                categories.Add(
                    BuildCategory(ChangeCategoryType.Moved, moved, parent));

            if (deleted.Count > 0)
                categories.Add(
                    BuildCategory(ChangeCategoryType.Deleted, deleted, parent));

            if (fsProtectionChanged != null && fsProtectionChanged.Count > 0)
                categories.Add(
                    BuildCategory(ChangeCategoryType.FSProtection, fsProtectionChanged, parent));

            categories.Sort(new ChangeCategoryComparer());

            return categories;
        }

        /// <summary>
        /// Names the category from its type and adds each entry in list order.
        /// </summary>
        static ChangeCategory BuildCategory(
            ChangeCategoryType type,
            List<DiffViewEntry> changes,
            CategoryGroup parent)
        {
            ChangeCategory result = new ChangeCategory(
                parent, GetCategoryName(type), type);

            foreach (DiffViewEntry diff in changes)
                result.AddDiffViewEntry(diff);

            return result;
        }

        /// <summary>
        /// Counts GetNodes, so callers using the interface see the filtered list when one is
        /// active.
        /// </summary>
        int IPlasticTree.GetNodesCount()
        {
            return GetNodes().Count;
        }

        /// <summary>
        /// Casts each category to a tree node so the interface yields the same filtered-or-full
        /// list.
        /// </summary>
        IEnumerable<IPlasticTreeNode> IPlasticTree.GetNodes()
        {
            return GetNodes().Cast<IPlasticTreeNode>();
        }

        void IPlasticTree.Filter(Filter filter, List<string> columnNames)
        {
            Filter(filter, columnNames);
        }

        /// <summary>
        /// Returns an empty name when the link's source is not a changeset. Otherwise, changeset 42
        /// on branch /main gives "cs:42@/main@" followed by the repository's display string.
        /// </summary>
        string GetMergeString(
            RepositorySpec repSpec,
            BranchResolver brResolver,
            LinkRealizationInfo link)
        {
            ChangesetInfo changeset = link.SourceObject as ChangesetInfo;

            if (changeset == null)
                return string.Empty;

            BranchInfo branchInfo = brResolver.GetBranchInfo(
                repSpec, changeset.BranchId);

            return string.Format("cs:{0}@{1}@{2}",
                changeset.ChangesetId, branchInfo.BranchName,
                repSpec.ToDisplayString());
        }

        /// <summary>
        /// A type without a case here gets an empty name.
        /// </summary>
        static string GetCategoryName(ChangeCategoryType type)
        {
            switch (type)
            {
                case ChangeCategoryType.Merged:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.MergedDiffCategory);
                case ChangeCategoryType.Changed:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.ChangedDiffCategory);
                case ChangeCategoryType.Added:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.AddedDiffCategory);
                case ChangeCategoryType.Moved:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.MovedDiffCategory);
                case ChangeCategoryType.Deleted:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.DeletedDiffCategory);
                case ChangeCategoryType.FSProtection:
                    return PlasticLocalization.GetString(PlasticLocalization.Name.FSProtectionDiffCategory);
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Creates the comparer on first use and reuses it afterwards.
        /// </summary>
        IComparer<ClientDiffInfo> GetComparer(string key, bool bAscending)
        {
            if (mComparer == null)
                mComparer = new ClientDiffInfoComparer();

            mComparer.Initialize(key, bAscending);

            return mComparer;
        }

        /// <summary>
        /// All built nodes: change categories first, then refactor groups, then merge groups.
        /// </summary>
        List<IDiffCategory> mCategories = new List<IDiffCategory>();
        /// <summary>
        /// Null when no filter, or only an empty filter, is active.
        /// </summary>
        List<IDiffCategory> mFilteredCategories;
        ClientDiffInfoComparer mComparer;
    }
}
