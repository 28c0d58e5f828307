// Stand-in for MountPointWithPath of the client core (Codice.CM.Common.Mount), which is not part of this project.
using System;

namespace Codice.CM.Common.Mount
{
    public class MountPointWithPath
    {
        public RepositorySpec RepSpec;

        public static MountPointWithPath BuildWorkspaceRootMountPoint(RepositorySpec repSpec)
        {
            MountPointWithPath result = new MountPointWithPath();
            result.RepSpec = repSpec;
            result.Mount.RepSpec = repSpec;
            return result;
        }

        public static MountPointWithPath BuildWorkspaceRootMountPoint(RepositoryInfo repInfo)
        {
            return BuildWorkspaceRootMountPoint(repInfo.GetRepSpec());
        }

        public static MountPointWithPath BuildNotLoadedRootMountPoint(RepositoryInfo repInfo)
        {
            return BuildWorkspaceRootMountPoint(repInfo);
        }

        // Only the workspace root is a mount point here, so a path of the mount is a path of the workspace.
        public string GetFullCmPath(string path)
        {
            return path;
        }

        public MountPoint Mount = new MountPoint { Id = new MountPointId { IsWorkspaceRoot = true, IsRoot = true } };

        public MountPointId Id
        {
            get { return Mount.Id; }
        }

        public string MountPath = "/";

        public bool IsRoot = true;
    }
}
