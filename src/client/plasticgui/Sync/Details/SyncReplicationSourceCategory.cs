/*
 * The middle level of the sync tree: one replication source and its target categories. It keeps
 * the full target list plus an optional filtered list. ApplyFilter passes the filter to every
 * target; for a non-empty filter it keeps only the targets that still have children. GetNodes, the
 * child count and child enumeration all use the filtered list when it exists. The node reports no
 * parent.
 */
using System.Collections.Generic;
using System.Linq;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class SyncReplicationSourceCategory : IPlasticTreeNode
    {
        public SyncReplicationSource SyncReplicationSource { get { return mSyncReplicationSource; } }

        public SyncReplicationSourceCategory(
            SyncReplicationSource syncReplicationSource,
            System.Collections.Generic.List<SyncReplicationTargetCategory> syncReplicationTargetCategories)
        {
            mSyncReplicationSource = syncReplicationSource;
            mCategories = syncReplicationTargetCategories;
        }

        internal System.Collections.Generic.List<SyncReplicationTargetCategory> GetAllNodes()
        {
            return mCategories;
        }

        public List<SyncReplicationTargetCategory> GetNodes()
        {
            if (mFilteredCategories != null)
                return mFilteredCategories;

            return mCategories;
        }

        internal void ApplyFilter(
            Filter filter,
            List<string> columnNames)
        {
            if (filter.IsEmpty)
            {
                mFilteredCategories = null;
                foreach (SyncReplicationTargetCategory syncReplicationTargetCategory in mCategories)
                {
                    syncReplicationTargetCategory.ApplyFilter(filter, columnNames);
                }

                return;
            }

            // Rebuilt on every call, so a new filter replaces the previous result.
            mFilteredCategories = new List<SyncReplicationTargetCategory>();

            foreach (SyncReplicationTargetCategory syncReplicationTargetCategory in mCategories)
            {
                syncReplicationTargetCategory.ApplyFilter(filter, columnNames);

                // A target whose status is PendingToLoad, Loading, Error or UpToDate always
                // reports at least one child, so it survives any filter.
                if (((IPlasticTreeNode)syncReplicationTargetCategory).GetChildrenCount() > 0)
                    mFilteredCategories.Add(syncReplicationTargetCategory);
            }
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return GetNodes().Count;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return null;
        }

        System.Collections.Generic.IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            // Cast gives a lazily evaluated view over whichever list GetNodes returns.
            return GetNodes().Cast<IPlasticTreeNode>();
        }

        readonly System.Collections.Generic.List<SyncReplicationTargetCategory> mCategories;
        readonly SyncReplicationSource mSyncReplicationSource;
        List<SyncReplicationTargetCategory> mFilteredCategories = null;
    }
}
