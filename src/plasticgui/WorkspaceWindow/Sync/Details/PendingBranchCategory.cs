/*
 * Holds the pending branches of one category under a replication target as a tree node whose
 * children are the branches themselves. SetPendingBranches wraps each branch with its conflict
 * flag, and ApplyFilter builds an optional filtered list. GetCurrentPendingBranches picks the
 * filtered list when it is present, so the header count, the children count and the children all
 * follow the filter. No children collection is kept, so every call reads the current list
 * directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.CM.Common.Replication;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class PendingBranchCategory : IPlasticTreeNode
    {
        public Type CategoryType
        {
            get { return mType; }
        }

        public PendingBranchCategory(
            IPlasticTreeNode parent,
            string categoryNameSingular,
            string categoryNamePlural,
            Type type)
        {
            mParent = parent;
            mCategoryNameSingular = categoryNameSingular;
            mCategoryNamePlural = categoryNamePlural;
            mType = type;
        }

        public void SetPendingBranches(
            List<PendingBranch> pendingBranches,
            List<PendingBranch> outgoingIncomingConflicts)
        {
            // Replaces the list with fresh wrappers. An active filtered list still holds the old
            // wrappers until the next ApplyFilter.
            mPendingBranches = new List<PendingBranchInfo>();

            foreach (var pendingBranch in pendingBranches)
            {
                // List.Contains uses the branches' equality, so a branch counts as a conflict when
                // an equal one is in the second list.
                bool isOutgoingIncomingConflict = 
                    outgoingIncomingConflicts.Contains(pendingBranch);
                mPendingBranches.Add(new PendingBranchInfo(this,
                    pendingBranch, isOutgoingIncomingConflict));
            }
        }

        public List<PendingBranchInfo> GetCurrentPendingBranches()
        {
            if (mFilteredPendingBranches != null)
                return mFilteredPendingBranches;

            return mPendingBranches;
        }

        /// <summary>
        /// Returns the unfiltered list, unlike GetCurrentPendingBranches.
        /// </summary>
        public List<PendingBranchInfo> GetAllPendingBranches()
        {
            return mPendingBranches;
        }

        public void RemovePendingBranches(List<PendingBranchInfo> branches)
        {
            // Branches are matched by branch GUID rather than by wrapper identity, so wrappers
            // built by another SetPendingBranches call still match. The same predicate clears them
            // from the filtered list too.
            Predicate<PendingBranchInfo> predicate =
                BuildPendingBranchInfoMatchPredicate(branches);

            mPendingBranches.RemoveAll(predicate);

            if (mFilteredPendingBranches != null)
                mFilteredPendingBranches.RemoveAll(predicate);
        }

        public void ClearPendingBranches()
        {
            mPendingBranches.Clear();
            mFilteredPendingBranches = null;
        }

        public string GetHeaderText()
        {
            int pendingBranchesCount = GetCurrentPendingBranches().Count;

            // Uses the singular text only for exactly one branch. Zero and more use the plural
            // text with the count placed in its {0} placeholder.
            return (pendingBranchesCount == 1) ? mCategoryNameSingular :
                string.Format(mCategoryNamePlural, pendingBranchesCount);
        }

        internal string GetServer()
        {
            // Assumes the parent is a SyncReplicationTargetCategory; with any other parent the
            // cast throws InvalidCastException.
            return ((SyncReplicationTargetCategory)mParent).
                SyncReplicationTarget.Server;
        }

        internal void ApplyFilter(
            Filter filter,
            IList<string> columnNames,
            string server)
        {
            // An empty filter drops the filtered list so every branch shows again.
            if (filter.IsEmpty)
            {
                mFilteredPendingBranches = null;
                return;
            }

            mFilteredPendingBranches = new List<PendingBranchInfo>();

            foreach (var pendingBranch in mPendingBranches)
            {
                if (IsMatch(filter, columnNames, pendingBranch, server))
                    mFilteredPendingBranches.Add(pendingBranch);
            }
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetCurrentPendingBranches().Count;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return GetCurrentPendingBranches().Cast<IPlasticTreeNode>();
        }

        /// <summary>
        /// A plain filter keeps a branch when any column text matches, while a parameterized filter
        /// needs every column to pass.
        /// </summary>
        static bool IsMatch(Filter filter, IList<string> columnNames,
            PendingBranchInfo pendingBranch, string server)
        {
            if (filter.IsNonParameterizedFilter)
                return IsFullMatch(filter, columnNames, pendingBranch, server);
            else
                return IsFilterParameterized(filter, columnNames, pendingBranch, server);
        }

        static bool IsFullMatch(Filter filter,
            IList<string> columnNames, PendingBranchInfo pendingBranch, string server)
        {
            foreach (string columnName in columnNames)
            {
                if (filter.MatchFull(SyncObjectView.GetColumnText(
                        pendingBranch.PendingBranch, columnName, server)))
                    return true;
            }

            return false;
        }

        static bool IsFilterParameterized(Filter filter,
            IList<string> columnNames, PendingBranchInfo pendingBranch, string server)
        {
            foreach (string columnName in columnNames)
            {
                if (!filter.MatchParameter(SyncObjectView.GetColumnText(
                        pendingBranch.PendingBranch, columnName, server), columnName))
                    return false;
            }

            return true;
        }

        static Predicate<PendingBranchInfo> BuildPendingBranchInfoMatchPredicate(
            List<PendingBranchInfo> branchesToMatch)
        {
            // A hash set keeps each lookup constant time, so removing k branches from n costs
            // about n lookups instead of n times k comparisons.
            HashSet<Guid> branchGuids = new HashSet<Guid>();
            foreach (PendingBranchInfo info in branchesToMatch)
                branchGuids.Add(info.PendingBranch.Branch.GUID);

            var predicate = new Predicate<PendingBranchInfo>(pendingBranchInfo =>
            {
                return branchGuids.Contains(pendingBranchInfo.PendingBranch.Branch.GUID);
            });

            return predicate;
        }

        readonly IPlasticTreeNode mParent;
        readonly Type mType;

        readonly string mCategoryNamePlural;
        readonly string mCategoryNameSingular;

        List<PendingBranchInfo> mFilteredPendingBranches = null;
        List<PendingBranchInfo> mPendingBranches = new List<PendingBranchInfo>();

        /// <summary>
        /// Gives the kind of the category, read back through CategoryType.
        /// </summary>
        public enum Type
        {
            None,
            Outgoing,
            Incoming
        }
    }
}
