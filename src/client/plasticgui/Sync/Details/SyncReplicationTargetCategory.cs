/*
 * The per-target node of the sync tree. It shows either a status row or its outgoing, incoming and
 * excluded branch categories, depending on the status. Children are built lazily on first request
 * and are rebuilt only by ReloadChildren, which ApplyFilter also calls. The Status object and the
 * three categories are created once and changed in place by UpdateStatus, SetErrorStatus and
 * ClearAllCategories. An already-built child list shows those changes only after ReloadChildren
 * runs.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class SyncReplicationTargetCategory : IPlasticTreeNode
    {
        public SyncReplicationTarget SyncReplicationTarget { get { return mSyncReplicationTarget; } }
        public Status Status { get { return mStatus; } }
        public PendingBranchCategory OutgoingCategory { get { return mOutgoingCategory; } }
        public PendingBranchCategory IncomingCategory { get { return mIncomingCategory; } }
        public ExcludedBranchCategory ExcludedCategory { get { return mExcludedCategory; } }

        public SyncReplicationTargetCategory(
            SyncReplicationTarget syncReplicationTarget,
            bool showExcludedBranches)
        {
            mSyncReplicationTarget = syncReplicationTarget;
            mShowExcludedBranches = showExcludedBranches;

            // Starts as PendingToLoad, which makes GetChildrenCount report 1 until the status
            // changes.
            mStatus = new Status(StatusType.PendingToLoad);
            // Passing this makes the target the parent of each category.
            mOutgoingCategory = new PendingBranchCategory(
                this,
                PlasticLocalization.GetString(PlasticLocalization.Name.OutgoingBranchesSingular),
                PlasticLocalization.GetString(PlasticLocalization.Name.OutgoingBranchesPlural),
                PendingBranchCategory.Type.Outgoing);
            mIncomingCategory = new PendingBranchCategory(
                this,
                PlasticLocalization.GetString(PlasticLocalization.Name.IncomingBranchesSingular),
                PlasticLocalization.GetString(PlasticLocalization.Name.IncomingBranchesPlural),
                PendingBranchCategory.Type.Incoming);
            mExcludedCategory = new ExcludedBranchCategory(
                this,
                PlasticLocalization.GetString(PlasticLocalization.Name.ExcludedBranchesSingular),
                PlasticLocalization.GetString(PlasticLocalization.Name.ExcludedBranchesPlural));

        }

        public void UpdateShowExcludedBranches(bool showExcludedBranches)
        {
            // Takes effect at the next child load; it does not rebuild anything itself.
            mShowExcludedBranches = showExcludedBranches;
        }

        public void UpdateStatus(StatusType statusType)
        {
            // Changes the shared Status in place. The child list is not rebuilt until
            // ReloadChildren.
            mStatus.Type = statusType;
        }

        public void SetErrorStatus(System.Exception error)
        {
            mStatus.Type = StatusType.Error;
            mStatus.Error = error;
        }

        public void ClearAllCategories()
        {
            mOutgoingCategory.ClearPendingBranches();
            mIncomingCategory.ClearPendingBranches();
            mExcludedCategory.ClearExcludedBranches();
        }

        public void ReloadChildren()
        {
            // If nothing has been loaded yet, there is nothing to refresh. EnsureChildrenAreLoaded
            // will build the list fresh later.
            if (mChildren == null)
                return;

            // Clears and refills the same collection instance instead of replacing it, so a
            // reference from an earlier GetChildren call sees the new contents.
            mChildren.Clear();

            // The excluded category reloads first, because LoadChildren reads its child count.
            mExcludedCategory.ReloadChildren();

            LoadChildren();
        }

        internal void ApplyFilter(
            Filter filter,
            List<string> columnNames)
        {
            // All three categories are filtered before the rebuild, so LoadChildren's count checks
            // see filtered counts.
            mOutgoingCategory.ApplyFilter(filter, columnNames, mSyncReplicationTarget.Server);
            mIncomingCategory.ApplyFilter(filter, columnNames, mSyncReplicationTarget.Server);
            mExcludedCategory.ApplyFilter(filter, columnNames, mSyncReplicationTarget.Server);

            ReloadChildren();
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            // Reports 1 without loading anything. If GetChildren is called in this state, it
            // creates an empty list, because LoadChildren adds nothing here. That list stays empty
            // until ReloadChildren runs.
            if (mStatus.Type == StatusType.PendingToLoad)
                return 1;

            EnsureChildrenAreLoaded();
            return mChildren.Count;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return null;
        }

        System.Collections.Generic.IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            EnsureChildrenAreLoaded();
            return mChildren;
        }

        void EnsureChildrenAreLoaded()
        {
            // Loads once. Later changes need ReloadChildren.
            if (mChildren != null)
                return;

            mChildren = new ObservableCollection<IPlasticTreeNode>();

            LoadChildren();
        }

        void LoadChildren()
        {
            if (mStatus.Type == StatusType.PendingToLoad)
                return;

            // Loading and Error show only the status row.
            if (mStatus.Type == StatusType.Loading
                || mStatus.Type == StatusType.Error)
            {
                mChildren.Add(mStatus);
            }
            else if (mStatus.Type == StatusType.UpToDate)
            {
                // UpToDate shows the status row, then the excluded category if that option is on
                // and the category is not empty.
                mChildren.Add(mStatus);

                if (!mShowExcludedBranches)
                    return;

                if (((IPlasticTreeNode)mExcludedCategory).GetChildrenCount() <= 0)
                    return;

                mChildren.Add(mExcludedCategory);
            }
            else
            {
                // Any other status shows outgoing, then incoming, then excluded, each only when it
                // has children. Excluded also needs the option to be on.
                if (((IPlasticTreeNode)mOutgoingCategory).GetChildrenCount() > 0)
                {
                    mChildren.Add(mOutgoingCategory);
                }

                if (((IPlasticTreeNode)mIncomingCategory).GetChildrenCount() > 0)
                {
                    mChildren.Add(mIncomingCategory);
                }

                if (!mShowExcludedBranches)
                    return;

                if (((IPlasticTreeNode)mExcludedCategory).GetChildrenCount() <= 0)
                    return;

                mChildren.Add(mExcludedCategory);
            }
        }

        readonly ExcludedBranchCategory mExcludedCategory;
        readonly PendingBranchCategory mIncomingCategory;
        readonly PendingBranchCategory mOutgoingCategory;
        readonly Status mStatus;
        readonly SyncReplicationTarget mSyncReplicationTarget;

        bool mShowExcludedBranches;
        /// <summary>
        /// Null until the first load, which ReloadChildren uses as its signal to skip.
        /// </summary>
        ObservableCollection<IPlasticTreeNode> mChildren;
    }
}
