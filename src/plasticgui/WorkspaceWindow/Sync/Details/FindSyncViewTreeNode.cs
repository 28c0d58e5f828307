/*
 * Collects replication target category nodes from a sync view tree by walking its source category
 * nodes and then each source's target nodes. GetAllTargetCategories and GetTargetCategories differ
 * only in calling GetAllNodes or GetNodes at both levels. GetTargetCategoryFromTarget walks the
 * same GetNodes path.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public static class FindSyncViewTreeNode
    {
        public static List<SyncReplicationTargetCategory> GetAllTargetCategories(
            SyncViewTree syncViewTree)
        {
            var replicationTargetCategories = new List<SyncReplicationTargetCategory>();

            foreach (var replicationSourceCategory in syncViewTree.GetAllNodes())
            {
                replicationTargetCategories.AddRange(replicationSourceCategory.GetAllNodes());
            }

            return replicationTargetCategories;
        }

        public static List<SyncReplicationTargetCategory> GetTargetCategories(
            SyncViewTree syncViewTree)
        {
            var replicationTargetCategories = new List<SyncReplicationTargetCategory>();

            foreach (var replicationSourceCategory in syncViewTree.GetNodes())
            {
                replicationTargetCategories.AddRange(replicationSourceCategory.GetNodes());
            }

            return replicationTargetCategories;
        }

        public static SyncReplicationTargetCategory GetTargetCategoryFromTarget(
            SyncViewTree syncViewTree,
            SyncReplicationTarget target)
        {
            foreach (var replicationSourceCategory in syncViewTree.GetNodes())
            {
                foreach (var replicationTargetCategory in replicationSourceCategory.GetNodes())
                {
                    // Returns the first category whose target Equals the given one, or null when
                    // none does.
                    if (replicationTargetCategory.SyncReplicationTarget.Equals(target))
                        return replicationTargetCategory;
                }
            }

            return null;
        }
    }
}
