// Stand-in for BrExLayoutFilter of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout), which is not part of this project.
using System;
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public class BrExLayoutFilter
    {
        public BrExLayoutFilter(List<Guid> branchGuids, RelatedBranchFlags flags)
        {
            BranchGuids = branchGuids;
            Flags = flags;
        }

        public BrExLayoutFilter(IEnumerable<Guid> branchGuids, RelatedBranchFlags flags)
            : this(new List<Guid>(branchGuids), flags)
        {
        }

        public readonly List<Guid> BranchGuids;
        public readonly RelatedBranchFlags Flags;
    }
}
