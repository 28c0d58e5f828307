// Stand-in for BrExLabel of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
using System;

using Codice.CM.Common;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExLabel
    {
        public Guid Guid;
        public long Id;
        public string Name;
        public BrExChangeset Changeset;
        public SEID Owner;
    }
}
