// Stand-in for ContributorRole of the client core (Codice.Client.BaseCommands.BranchExplorer): the roles of a
// changeset in a merge.
using System;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    [Flags]
    public enum ContributorRole
    {
        None = 0,
        Base = 1,
        Source = 2,
        Destination = 4
    }
}
