/*
 * Builds the top level of the sync tree: one SyncReplicationSourceCategory per replication source,
 * each holding one SyncReplicationTargetCategory per target. The class implements IPlasticTree so
 * a generic tree control can count, list and filter the nodes. Filtering is pushed down into every
 * source category. With a non-empty filter, only sources that still have children go into a
 * separate filtered list. The full list stays in mCategories and is returned by GetAllNodes.
 */
using System.Collections.Generic;

using Codice.CM.Common.Replication;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class SyncViewTree : IPlasticTree
    {
        public static SyncViewTree BuildTree(
            SyncView syncView,
            bool showExcludedBranches)
        {
            SyncViewTree result = new SyncViewTree();

            // A null view gives an empty tree rather than null.
            if (syncView == null)
                return result;

            foreach (SyncReplicationSource syncReplicationSource in syncView.ReplicationSources)
            {
                result.mCategories.Add(
                    BuildSyncReplicationSourceCategory(
                        syncReplicationSource,
                        showExcludedBranches));
            }

            return result;
        }

        internal List<SyncReplicationSourceCategory> GetAllNodes()
        {
            return mCategories;
        }

        public List<SyncReplicationSourceCategory> GetNodes()
        {
            // The filtered list exists only while a non-empty filter is applied.
            if (mFilteredCategories != null)
                return mFilteredCategories;

            return mCategories;
        }

        int IPlasticTree.GetNodesCount()
        {
            return GetNodes().Count;
        }

        System.Collections.Generic.IEnumerable<IPlasticTreeNode> IPlasticTree.GetNodes()
        {
            return GetNodes();
        }

        void IPlasticTree.Filter(
            Filter filter,
            System.Collections.Generic.List<string> columnNames)
        {
            if (filter.IsEmpty)
            {
                // An empty filter drops the filtered list but is still passed down, so every
                // source and target also drops its own filtered state.
                mFilteredCategories = null;
                foreach (SyncReplicationSourceCategory syncReplicationSourceCategory in mCategories)
                {
                    syncReplicationSourceCategory.ApplyFilter(filter, columnNames);
                }

                return;
            }

            mFilteredCategories = new List<SyncReplicationSourceCategory>();

            foreach (SyncReplicationSourceCategory syncReplicationSourceCategory in mCategories)
            {
                syncReplicationSourceCategory.ApplyFilter(filter, columnNames);

                // The child count is read after ApplyFilter, so it reflects the filtered targets.
                if (((IPlasticTreeNode)syncReplicationSourceCategory).GetChildrenCount() > 0)
                    mFilteredCategories.Add(syncReplicationSourceCategory);
            }
        }

        static SyncReplicationSourceCategory BuildSyncReplicationSourceCategory(
            SyncReplicationSource source,
            bool showExcludedBranches)
        {
            List<SyncReplicationTargetCategory> syncReplicationTargetCategories = 
                new List<SyncReplicationTargetCategory>();
            foreach (SyncReplicationTarget syncReplicationTarget in source.Targets)
            {
                // Every target takes the same showExcludedBranches value at build time.
                syncReplicationTargetCategories.Add(
                    new SyncReplicationTargetCategory(
                        syncReplicationTarget, 
                        showExcludedBranches));
            }

            return new SyncReplicationSourceCategory(
                source,
                syncReplicationTargetCategories);
        }

        /// <summary>
        /// Null means no filter is active, and GetNodes falls back to mCategories.
        /// </summary>
        List<SyncReplicationSourceCategory> mFilteredCategories = null;
        readonly System.Collections.Generic.List<SyncReplicationSourceCategory> mCategories = new List<SyncReplicationSourceCategory>();
    }
}
