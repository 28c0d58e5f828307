// Stand-in for BrExChangesetDateComparer of the client core (Codice.Client.BaseCommands.BranchExplorer.ExplorerData), which is not part of this project.
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.BranchExplorer.ExplorerData
{
    public class BrExChangesetDateComparer : IComparer<BrExChangeset>
    {
        public int Compare(BrExChangeset x, BrExChangeset y)
        {
            return x.Date.CompareTo(y.Date);
        }
    }
}
