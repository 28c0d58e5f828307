// Stand-in for ChangesetDrawInfo of the client core (Codice.Client.BaseCommands.BranchExplorer): a changeset placed on its branch row.
namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class ChangesetDrawInfo : CaptionedObjectDrawInfo
    {
        public BranchDrawInfo Branch;
        public ChangesetDrawInfo Parent;
        public ChangesetDrawInfo RelevantParent;
        public int Column;
        public bool IsCheckoutChangeset;
        public bool IsWorkspaceChangeset;
    }
}
