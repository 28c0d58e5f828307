/*
 * Represents a target repository tied to one replication source, which must not be null, and its
 * sync view is always the source's. ExcludedBranches holds branch GUIDs in a list exposed
 * directly, so callers change it in place.
 */
using System;
using System.Collections.Generic;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class SyncReplicationTarget : SyncPeer
    {
        public override SyncView SyncView
        {
            get { return mReplicationSource.SyncView; }
        }

        public SyncReplicationSource SyncReplicationSource
        {
            get { return mReplicationSource; }
        }

        public List<Guid> ExcludedBranches
        {
            get { return mExcludedBranches; }
        }

        public SyncReplicationTarget(
            SyncReplicationSource source,
            RepositorySpec repSpec) : base(repSpec)
        {
            if (source == null)
                throw new ArgumentNullException("Replication source");

            mReplicationSource = source;
        }

        SyncReplicationSource mReplicationSource;
        List<Guid> mExcludedBranches = new List<Guid>();
    }
}
