// Stand-in for MountPoint of the client core (Codice.CM.Common.Mount), which is not part of this project.
namespace Codice.CM.Common.Mount
{
    public class MountPoint
    {
        public MountPointId Id;
        public RepositorySpec RepSpec;
    }
}
