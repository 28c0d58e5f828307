/*
 * Sorts the pending branches of a replication sync status into three new lists: branches with
 * outgoing changesets, branches with incoming changesets, and branches with both. A branch with
 * both lands in all three lists, and a branch with neither lands in none.
 */
using System.Collections.Generic;
using Codice.CM.Common.Replication;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public class ClassifyBranches
    {
        public static void ForReplicationSyncStatus(
            ReplicationSyncStatus status,
            out List<PendingBranch> outgoingPendingBranches,
            out List<PendingBranch> incomingPendingBranches,
            out List<PendingBranch> outgoingIncomingConflicts)
        {
            outgoingPendingBranches = new List<PendingBranch>();
            incomingPendingBranches = new List<PendingBranch>();
            outgoingIncomingConflicts = new List<PendingBranch>();

            // A null status or a null branch list leaves the three outputs as empty lists, never
            // null.
            if (status == null || status.Branches == null)
                return;

            foreach (PendingBranch pendingBranch in status.Branches)
            {
                bool hasOutgoing = pendingBranch.OutgoingChangesets != null &&
                    pendingBranch.OutgoingChangesets.Count > 0;

                bool hasIncoming = pendingBranch.IncommingChangesets != null &&
                    pendingBranch.IncommingChangesets.Count > 0;

                if (hasOutgoing)
                    outgoingPendingBranches.Add(pendingBranch);

                if (hasIncoming)
                    incomingPendingBranches.Add(pendingBranch);

                if (hasOutgoing && hasIncoming)
                    outgoingIncomingConflicts.Add(pendingBranch);
            }
        }
    }
}
