// Stand-in for the client core's replication data (Codice.CM.Common.Replication): a branch as a
// sync view describes it.
using System;

namespace Codice.CM.Common.Replication
{
    public class SyncBranchInfo
    {
        public string Name;
        public string Comment;
        public Guid GUID;
        public SEID Owner;
        public DateTime UtcTimeStamp;
    }
}
