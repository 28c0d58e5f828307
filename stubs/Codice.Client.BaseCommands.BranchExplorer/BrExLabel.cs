// Stand-in for BrExLabel of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExLabel
    {
        public BrExChangeset Changeset;
        public SEID Owner;
    }
}
