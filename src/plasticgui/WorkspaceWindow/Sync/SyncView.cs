/*
 * Names a sync view and holds its replication sources in an untyped list. Two views are equal when
 * their names match by ordinal comparison, and the hash code follows the name.
 */
using System;
using Codice.CM.Common;
using System.Collections;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class SyncView
    {
        public string Name
        {
            get { return mName; }
            set { mName = value; }
        }

        public IList ReplicationSources
        {
            get { return mReplicationSources; }
        }

        public SyncView(string name)
        {
            // Only the constructor rejects null or empty names; the Name setter accepts any value.
            if (string.IsNullOrEmpty(name))
                throw new System.ArgumentException(
                    "Invalid sync view name", "Name");

            mName = name;
            mReplicationSources = new ArrayList();
        }

        public override bool Equals(object obj)
        {
            if (!(obj is SyncView))
                return false;

            SyncView objSyncView = obj as SyncView;

            return mName == objSyncView.mName;
        }

        public override int GetHashCode()
        {
            return mName.GetHashCode();
        }

        string mName;
        IList mReplicationSources;
    }
}
