// Stand-in for BrExBranch of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
using System;
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExBranch
    {
        public Guid Guid;
        public long Id;
        public long BaseChangeset;
        public string Name;
        public SEID Owner;
        public List<BrExChangeset> Changesets;
    }
}
