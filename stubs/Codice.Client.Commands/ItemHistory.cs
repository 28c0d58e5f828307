// Stand-in for ItemHistory of the client core (Codice.Client.Commands), which is not part of this project.
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class ItemHistory
    {
        public List<HistoryRevision> Revisions = new List<HistoryRevision>();

        public Dictionary<long, BranchInfo> Branches = new Dictionary<long, BranchInfo>();
    }
}
