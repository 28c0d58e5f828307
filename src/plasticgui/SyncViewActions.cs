/*
 * Creates and saves a sync view holding one replication source for one repository and one target
 * for another.
 */
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.Sync;

namespace PlasticGui
{
    public static class SyncViewActions
    {
        public static void CreateaSyncView(
            string syncViewName,
            RepositorySpec source,
            RepositorySpec target)
        {
            SyncView view = new SyncView(syncViewName);

            // The source is built from its view and the target from its source, so the view must
            // exist before the source and the source before the target.
            SyncReplicationSource replicationSource = new SyncReplicationSource(view, source);
            replicationSource.AddReplicationTarget(
                new SyncReplicationTarget(replicationSource, target));

            view.ReplicationSources.Add(replicationSource);

            // Saved only after the source is added to the view, so the stored view includes it.
            SyncViewDataStore.SaveSyncView(view);
        }
    }
}
