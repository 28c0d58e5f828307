// Stand-in for HistoryRevision of the client core (Codice.CM.Common), which is not part of this project.
using System;

namespace Codice.CM.Common
{
    public class HistoryRevision
    {
        public RepId RepId;

        public long Id;

        public long BranchId;
        public long ChangeSet;
        public string Comment;
        public SEID Owner;
        public long ParentRevisionId;
        public EnumRevisionType Type;
        public DateTime UtcTimeStamp;
        public string Hash;
        public long Size;
    }
}
