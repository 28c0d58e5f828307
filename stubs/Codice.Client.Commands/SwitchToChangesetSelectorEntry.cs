// Stand-in for SwitchToChangesetSelectorEntry of the client core (Codice.Client.Commands): a selector entry naming a
// changeset of a branch.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class SwitchToChangesetSelectorEntry : SwitchToBranchSelectorEntry
    {
        public SwitchToChangesetSelectorEntry(RepositoryInfo repInfo, string branchName, string changeset)
            : base(repInfo, branchName)
        {
            Changeset = changeset;
        }

        public readonly string Changeset;
    }
}
