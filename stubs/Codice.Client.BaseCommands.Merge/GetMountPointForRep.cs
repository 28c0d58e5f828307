// Stand-in for GetMountPointForRep of the client core (Codice.Client.BaseCommands.Merge), the mount point of a repository in a workspace (only its root here).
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
            return MountPointWithPath.BuildWorkspaceRootMountPoint(repInfo);
        }
    }
}
