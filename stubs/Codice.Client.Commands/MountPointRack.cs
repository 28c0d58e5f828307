// Stand-in for MountPointRack of the client core (Codice.Client.Commands): the changes under one mount point of a workspace.
using System.Collections.Generic;

using Codice.Client.BaseCommands;

namespace Codice.Client.Commands
{
    public class MountPointRack
    {
        public List<ChangeInfo> Changes = new List<ChangeInfo>();
    }
}
