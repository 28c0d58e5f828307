// Stand-in for DiffViewEntryHistoryRevisionAdapter of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewEntryHistoryRevisionAdapter
    {
        public DiffViewEntry Adapt(HistoryRevision leftRevision, HistoryRevision rightRevision, RepositorySpec repSpec, string cmPath, long itemId)
        {
            throw new NotSupportedException("Adapt is not stood in");
        }

        public DiffViewEntryHistoryRevisionAdapter(BranchResolver branchResolver)
        {
        }
    }
}
