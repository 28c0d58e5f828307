// Stand-in for MountPointWithPath of the client core (Codice.CM.Common.Mount), which is not part of this project.
using System;

namespace Codice.CM.Common.Mount
{
    public class MountPointWithPath
    {
        public RepositorySpec RepSpec;

        public static MountPointWithPath BuildWorkspaceRootMountPoint(RepositorySpec repSpec)
        {
            throw new NotSupportedException("BuildWorkspaceRootMountPoint is not stood in");
        }

        public MountPoint Mount;
    }
}
