// Stand-in for SwitchToBranchSelectorEntry of the client core (Codice.Client.Commands), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class SwitchToBranchSelectorEntry : SwitchToSelectorEntry
    {
        public SwitchToBranchSelectorEntry(RepositoryInfo repInfo, string branchName)
        {
            RepInfo = repInfo;
            BranchName = branchName;
        }

        public readonly string BranchName;
    }
}
