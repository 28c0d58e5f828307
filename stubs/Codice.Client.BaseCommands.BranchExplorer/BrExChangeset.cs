// Stand-in for BrExChangeset of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExChangeset
    {
        public Guid Guid;
        public long Id;
        public Guid BranchId;
        public SEID Owner;
        public DateTime Date;
        public long ObjectId;
        public long ParentId;
        public bool IsRelevant = true;

        public DateTime TimeStamp { get { return Date; } }
    }
}
