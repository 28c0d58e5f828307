// Stand-in for FilterCollection of the client core (Codice.Client.BaseCommands.BranchExplorer.Layout), which is not part of this project.
using System.Collections.Generic;

namespace Codice.Client.BaseCommands.BranchExplorer.Layout
{
    public class FilterCollection
    {
        public List<BrExLayoutFilter> IncludedFilters = new List<BrExLayoutFilter>();
        public List<BrExLayoutFilter> ExcludedFilters = new List<BrExLayoutFilter>();
    }
}
