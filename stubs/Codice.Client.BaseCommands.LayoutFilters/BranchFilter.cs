// Stand-in for BranchFilter of the client core (Codice.Client.BaseCommands.LayoutFilters), which is not part of this project.
using System;
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.LayoutFilters
{
    public class BranchFilter
    {
        public HashSet<Guid> IndexedBranchIds = new HashSet<Guid>();
    }
}
