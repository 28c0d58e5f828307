// Stand-in for DiffViewEntryChangeInfoAdapter of the client core (Codice.Client.BaseCommands.Differences), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.Client.Common;

namespace Codice.Client.BaseCommands.Differences
{
    public class DiffViewEntryChangeInfoAdapter
    {
        public DiffViewEntry Adapt(ChangeInfo changeInfo, ChangeInfo changedForMoved)
        {
            throw new NotSupportedException("Adapt is not stood in");
        }

        public DiffViewEntryChangeInfoAdapter(BranchResolver branchResolver)
        {
        }
    }
}
