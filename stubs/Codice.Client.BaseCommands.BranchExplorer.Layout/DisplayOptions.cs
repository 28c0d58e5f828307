// Stand-in for DisplayOptions of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout), which is not part of this project.
using Codice.Client.BaseCommands.LayoutFilters;

namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public class DisplayOptions
    {
        public UserFilter UserFilter;

        public BranchFilter BranchFilter;

        public bool DisplayOnlyPendingToMergeBranches;

        public bool ShowRelatedBranches;
    }
}
