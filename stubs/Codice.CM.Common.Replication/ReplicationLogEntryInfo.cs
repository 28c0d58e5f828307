// Stand-in for ReplicationLogEntryInfo of the client core (Codice.CM.Common.Replication): one replication
// into a repository (the branch it brought in, where from and when).
using System;

namespace Codice.CM.Common.Replication
{
    public class ReplicationLogEntryInfo
    {
        public long BranchId;
        public ReplicationSourceInfo Source;
        public DateTime Date;
    }
}
