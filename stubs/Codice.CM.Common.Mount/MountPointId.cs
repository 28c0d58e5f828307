// Stand-in for MountPointId of the client core (Codice.CM.Common.Mount), which is not part of this project.
// Two ids are the same mount when they are reached through the same xlinks.
using System;

namespace Codice.CM.Common.Mount
{
    public class MountPointId
    {
        public bool IsWorkspaceRoot;
        public bool IsRoot;
        public MountPointId Parent;
        public long Id;
        public Guid XlinkGuid;

        public static MountPointId BuildForXlink(Guid xlinkGuid, MountPointId parent)
        {
            MountPointId result = new MountPointId();
            result.XlinkGuid = xlinkGuid;
            result.Parent = parent;
            return result;
        }

        public override bool Equals(object obj)
        {
            MountPointId other = obj as MountPointId;
            return other != null && other.XlinkGuid == XlinkGuid && Equals(other.Parent, Parent);
        }

        public override int GetHashCode()
        {
            return XlinkGuid.GetHashCode();
        }
    }
}
