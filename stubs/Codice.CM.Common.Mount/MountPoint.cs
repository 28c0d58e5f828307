// Stand-in for MountPoint of the client core (Codice.CM.Common.Mount), which is not part of this project.
namespace Codice.CM.Common.Mount
{
    public class MountPoint
    {
        public MountPointId Id;

        public RepositorySpec RepSpec;

        public MountPoint()
        {
        }

        public MountPoint(MountPointId id, RepositorySpec repSpec)
        {
            Id = id;
            RepSpec = repSpec;
        }

        // The root of a repository that no workspace has loaded (the mounts of a changeset or branch diff).
        public static MountPoint BuildNotLoadedRootMountPoint(RepositorySpec repSpec)
        {
            return new MountPoint(new MountPointId(), repSpec);
        }

        public override bool Equals(object obj)
        {
            MountPoint other = obj as MountPoint;
            return other != null && Equals(other.Id, Id) && Equals(other.RepSpec, RepSpec);
        }

        public override int GetHashCode()
        {
            return RepSpec == null ? 0 : RepSpec.GetHashCode();
        }
    }
}
