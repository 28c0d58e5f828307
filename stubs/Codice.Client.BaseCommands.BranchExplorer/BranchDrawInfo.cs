// Stand-in for BranchDrawInfo of the client core (Codice.Client.BaseCommands.BranchExplorer): a branch row of the layout.
using System;

namespace Codice.Client.BaseCommands.BranchExplorer
{
    public class BranchDrawInfo : CaptionedObjectDrawInfo
    {
        public long Id;
        public Guid BranchId;
        public int Row;
        public ChangesetDrawInfo InitChangeset;
        public ChangesetDrawInfo EndChangeset;
        public bool IsWorkspaceBranch;

        public bool IsEmpty()
        {
            return InitChangeset == null;
        }
    }
}
