// Stand-in for GetMountPointForRep of the client core (Codice.Client.BaseCommands.Merge), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands.Merge
{
    public static class GetMountPointForRep
    {
        public static MountPointWithPath Get(WorkspaceInfo wkInfo, RepositoryInfo repInfo, string xlinkPath, IWorkspaceTreeHandler workspaceTreeHandler)
        {
            throw new NotSupportedException("Get is not stood in");
        }
    }
}
