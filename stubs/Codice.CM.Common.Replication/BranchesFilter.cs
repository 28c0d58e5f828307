// Stand-in for BranchesFilter of the client core (Codice.CM.Common.Replication), which is not part of this project.
using System;
using System.Collections.Generic;

namespace Codice.CM.Common.Replication
{
    public class BranchesFilter
    {
        public List<Guid> ExcludedBranches = new List<Guid>();
    }
}
