/*
 * Holds the excluded branches of one replication target as a tree node whose children depend on a
 * loading status. While the status is PendingToLoad, the node reports a preset count and has no
 * children. While loading, up to date or failed, its only child is the status node itself.
 * Otherwise its children are the branches, taken from the filtered list when a filter is active.
 * Children are built lazily on first request. After the status or the branch lists change, the
 * caller has to call ReloadChildren (ApplyFilter does so itself) for the tree to see it.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class ExcludedBranchCategory : IPlasticTreeNode
    {
        public Status Status { get { return mStatus; } }

        public ExcludedBranchCategory(
            SyncReplicationTargetCategory parent,
            string categoryNameSingular,
            string categoryNamePlural)
        {
            mParent = parent;
            mCategoryNameSingular = categoryNameSingular;
            mCategoryNamePlural = categoryNamePlural;
            // The same Status instance is later added as a child node, so UpdateStatus and
            // SetErrorStatus change what that child shows without replacing it.
            mStatus = new Status(StatusType.PendingToLoad);
        }

        /// <summary>
        /// Only the type changes and the children are not rebuilt, so moving between the status
        /// child and the branch list needs a ReloadChildren call.
        /// </summary>
        public void UpdateStatus(StatusType statusType)
        {
            mStatus.Type = statusType;
        }

        public void SetErrorStatus(Exception error)
        {
            mStatus.Type = StatusType.Error;
            mStatus.Error = error;
        }

        /// <summary>
        /// GetChildrenCount and the header report this count while the status is PendingToLoad,
        /// before any branch is loaded.
        /// </summary>
        public void UpdateForcedExcludedBranchesCount(int excludedBranchesCount)
        {
            mForcedExcludedBranchesCount = excludedBranchesCount;
        }

        /// <summary>
        /// Keeps the passed list itself as the branch list and makes this node the parent of each
        /// branch. An active filtered list stays as it was until the next ApplyFilter.
        /// </summary>
        public void SetExcludedBranches(List<ExcludedBranch> excludedBranches)
        {
            foreach (ExcludedBranch branch in excludedBranches)
              branch.SetParent(this);

            mExcludedBranches = excludedBranches;
        }

        /// <summary>
        /// Added branches go only to the unfiltered list, so under an active filter they show only
        /// after ApplyFilter rebuilds it.
        /// </summary>
        public void AddExcludedBranches(List<ExcludedBranch> excludedBranches)
        {
            foreach (ExcludedBranch branch in excludedBranches)
              branch.SetParent(this);

            mExcludedBranches.AddRange(excludedBranches);
        }

        public void RemoveExcludedBranches(List<ExcludedBranch> branches)
        {
            foreach (ExcludedBranch branch in branches)
            {
                // List.Remove drops the first element equal to the branch and ignores a branch
                // that isn't in the list.
                mExcludedBranches.Remove(branch);

                if (mFilteredExcludedBranches != null)
                    mFilteredExcludedBranches.Remove(branch); 
            }
        }

        public void ClearExcludedBranches()
        {
            mExcludedBranches.Clear();
            // Dropping the filtered list makes the full list current again.
            mFilteredExcludedBranches = null;
        }

        public void ReloadChildren()
        {
            // There is nothing to rebuild while the children were never requested;
            // EnsureChildrenAreLoaded builds them on first use.
            if (mChildren == null)
                return;

            mChildren.Clear();
            LoadChildren();
        }

        internal void ApplyFilter(
            Filter filter,
            IList<string> columnNames,
            string server)
        {
            UpdateFilteredExcludedBranches(filter, columnNames, server);
            ReloadChildren();
        }

        public string GetHeaderText()
        {
            int excludedBranchesCount = GetExcludedBranchesCount();

            // Uses the singular text only for exactly one branch. Zero and more use the plural
            // text with the count placed in its {0} placeholder, so 3 branches give the plural
            // text with 3 filled in.
            return (excludedBranchesCount == 1) ? mCategoryNameSingular :
                string.Format(mCategoryNamePlural, excludedBranchesCount);
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            // Returning the preset count without loading lets the tree show the node as expandable
            // before the branches arrive.
            if (mStatus.Type == StatusType.PendingToLoad)
                return mForcedExcludedBranchesCount;

            EnsureChildrenAreLoaded();
            return mChildren.Count;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            EnsureChildrenAreLoaded();
            return mChildren;
        }

        void EnsureChildrenAreLoaded()
        {
            if (mChildren != null)
                return;

            mChildren = new ObservableCollection<IPlasticTreeNode>();
            LoadChildren();
        }

        void LoadChildren()
        {
            if (mStatus.Type == StatusType.PendingToLoad)
                return;

            if (mStatus.Type == StatusType.Loading ||
                mStatus.Type == StatusType.UpToDate ||
                mStatus.Type == StatusType.Error)
            {
                // The status node stands in for the branches while they load, are up to date or
                // failed.
                mChildren.Add(mStatus);
                return;
            }

            foreach (IPlasticTreeNode excludedBranch in
                    GetCurrentExcludedBranches())
            {
                mChildren.Add(excludedBranch);
            }
        }

        void UpdateFilteredExcludedBranches(Filter filter,
            IList<string> columnNames, string server)
        {
            // An empty filter means no filtered list, so GetCurrentExcludedBranches falls back to
            // every branch.
            if (filter.IsEmpty)
            {
                mFilteredExcludedBranches = null;
                return;
            }

            mFilteredExcludedBranches = new List<ExcludedBranch>();

            foreach (ExcludedBranch excludedBranch in mExcludedBranches)
            {
                if (!IsMatch(filter, columnNames, excludedBranch, server))
                    continue;

                mFilteredExcludedBranches.Add(excludedBranch);
            }
        }

        int GetExcludedBranchesCount()
        {
            if (mStatus.Type == StatusType.PendingToLoad)
                return mForcedExcludedBranchesCount;

            return GetCurrentExcludedBranches().Count;
        }

        List<ExcludedBranch> GetCurrentExcludedBranches()
        {
            if (mFilteredExcludedBranches != null)
                return mFilteredExcludedBranches;

            return mExcludedBranches;
        }

        /// <summary>
        /// A plain filter accepts a branch when any column text matches. A parameterized filter
        /// needs every column to pass. With name and comment columns, a plain filter matching only
        /// the name keeps the branch, while a parameterized one must accept both.
        /// </summary>
        static bool IsMatch(Filter filter, IList<string> columnNames,
            ExcludedBranch excludedBranch, string server)
        {
            if (filter.IsNonParameterizedFilter)
                return IsFullMatch(filter, columnNames, excludedBranch, server);
            else
                return IsFilterParameterized(filter, columnNames, excludedBranch, server);
        }

        static bool IsFullMatch(Filter filter,
            IList<string> columnNames, ExcludedBranch excludedBranch, string server)
        {
            foreach (string columnName in columnNames)
            {
                if (filter.MatchFull(SyncObjectView.GetColumnText(
                        excludedBranch, columnName, server)))
                    return true;
            }

            return false;
        }

        static bool IsFilterParameterized(Filter filter,
            IList<string> columnNames, ExcludedBranch excludedBranch, string server)
        {
            foreach (string columnName in columnNames)
            {
                if (!filter.MatchParameter(SyncObjectView.GetColumnText(
                        excludedBranch, columnName, server), columnName))
                    return false;
            }

            return true;
        }

        Status mStatus;
        int mForcedExcludedBranchesCount;
        List<ExcludedBranch> mFilteredExcludedBranches = null;
        ObservableCollection<IPlasticTreeNode> mChildren;
        List<ExcludedBranch> mExcludedBranches = new List<ExcludedBranch>();

        readonly string mCategoryNamePlural;
        readonly string mCategoryNameSingular;
        readonly SyncReplicationTargetCategory mParent;
    }
}
