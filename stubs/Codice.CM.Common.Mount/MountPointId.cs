// Stand-in for MountPointId of the client core (Codice.CM.Common.Mount), which is not part of this project.
namespace Codice.CM.Common.Mount
{
    public class MountPointId
    {
        public bool IsWorkspaceRoot;
        public bool IsRoot;
        public MountPointId Parent;
        public long Id;
    }
}
