// Stand-in for the client core's replication data (Codice.CM.Common.Replication): the pending
// branches between two repositories.
using System.Collections.Generic;

namespace Codice.CM.Common.Replication
{
    public class ReplicationSyncStatus
    {
        public List<PendingBranch> Branches = new List<PendingBranch>();
    }
}
