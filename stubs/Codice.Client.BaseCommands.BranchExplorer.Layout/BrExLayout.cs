// Stand-in for BrExLayout of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout): the placed branches, changesets and labels.
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public class BrExLayout
    {
        public List<BranchDrawInfo> BranchDraws = new List<BranchDrawInfo>();
        public List<ChangesetDrawInfo> ChangesetDraws = new List<ChangesetDrawInfo>();
        public List<LabelDrawInfo> LabelDraws = new List<LabelDrawInfo>();
    }
}
