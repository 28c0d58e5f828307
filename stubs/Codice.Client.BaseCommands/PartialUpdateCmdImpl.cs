// Stand-in for PartialUpdateCmdImpl of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System.Collections.Generic;
using Codice.CM.Common;
using Codice.CM.Common.Partial;

namespace Codice.Client.BaseCommands
{
    public static class PartialUpdateCmdImpl
    {
        public static List<FullyCheckedDirectory> CalculateFullyCheckedDirsBasedOnWkMode(WorkspaceInfo wkInfo)
        {
            return new List<FullyCheckedDirectory>();
        }
    }
}
