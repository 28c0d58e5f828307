// Stand-in for StatusChangedCache of the client core (Codice.Client.GameUI.Status), which is not part of this project.
using System;

using Codice.CM.Common.Mount;
using Codice.Client.Commands.Tree;

namespace Codice.Client.GameUI.Status
{
    public class StatusChangedCache
    {
        public static StatusChangedCache Build(MountPointId mountId, TreeChangedNode changedTree)
        {
            throw new NotSupportedException("Build is not stood in");
        }
    }
}
