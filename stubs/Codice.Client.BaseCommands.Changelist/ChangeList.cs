// Stand-in for ChangeList of the client core (Codice.Client.BaseCommands.Changelist): a changelist and its pending changes.
using System.Collections.Generic;

using Codice.Client.Commands;

namespace Codice.Client.BaseCommands.Changelist
{
    public class ChangeList
    {
        public ChangeListInfo Info;
        public List<ChangeInfo> Changes = new List<ChangeInfo>();
    }
}
