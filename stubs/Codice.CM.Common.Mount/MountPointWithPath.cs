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
            return result;
        }

        // Only the workspace root is a mount point here, so a path of the mount is a path of the workspace.
        public string GetFullCmPath(string path)
        {
            return path;
        }

        public MountPoint Mount;

        public MountPointId Id;

        public bool IsRoot = true;
    }
}
