// Stand-in for the client core's replication data (Codice.CM.Common.Replication): a branch with
// changesets that one side of a sync has and the other has not.
using System.Collections.Generic;

namespace Codice.CM.Common.Replication
{
    public class PendingBranch
    {
        public BranchInfo Branch;
        public List<ChangesetInfo> OutgoingChangesets = new List<ChangesetInfo>();
        public List<ChangesetInfo> IncommingChangesets = new List<ChangesetInfo>();
    }
}
