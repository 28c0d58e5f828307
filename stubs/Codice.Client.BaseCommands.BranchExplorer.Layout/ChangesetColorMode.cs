// Stand-in for ChangesetColorMode of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout): how the branch explorer colours changesets.
namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public enum ChangesetColorMode
    {
        ByType,
        ByUser,
        ByReplicationSource
    }
}
