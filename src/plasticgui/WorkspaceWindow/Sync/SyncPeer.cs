/*
 * Serves as the base for both ends of a replication and wraps a repository spec that must not be
 * null. Name, Server and Repository all read from that spec, and each subclass supplies its sync
 * view.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public abstract class SyncPeer
    {
        public abstract SyncView SyncView { get; }

        public SyncPeer(RepositorySpec repSpec)
        {
            if (repSpec == null)
                throw new System.ArgumentNullException("repSpec");

            mRepSpec = repSpec;
        }

        public string Name { get { return mRepSpec.ToString(); } }
        public string Server { get { return mRepSpec.Server; } }
        public RepositorySpec Repository { get { return mRepSpec; } }

        RepositorySpec mRepSpec;
    }
}
