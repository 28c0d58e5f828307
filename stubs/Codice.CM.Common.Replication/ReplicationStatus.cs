// Stand-in for the client core's replication data (Codice.CM.Common.Replication): how far a
// replication has got and how it ended.
using System;

namespace Codice.CM.Common.Replication
{
    public class ReplicationStatus
    {
        public EnumReplicationStatus Status;
        public int Progress;
        public Exception ErrorException;
    }
}
