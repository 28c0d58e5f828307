// Stand-in for BrExWorkspaceCheckoutInfo of the client core (Codice.Client.BaseCommands.BranchExplorer), which is not part of this project.
using System;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BrExWorkspaceCheckoutInfo
    {
        public bool HasCheckotus;

        public Guid CheckoutBranch;
    }
}
