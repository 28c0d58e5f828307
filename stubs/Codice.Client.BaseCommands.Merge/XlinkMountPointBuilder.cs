// Stand-in for XlinkMountPointBuilder of the client core (Codice.Client.BaseCommands.Merge): the mount point of the
// repository of a writable Xlink conflict, under the mount point holding it.
using Codice.Client.Commands.Merge;
using Codice.CM.Common.Mount;

namespace Codice.Client.BaseCommands.Merge
{
    public static class XlinkMountPointBuilder
    {
        public static MountPointId BuildXlinkMountPointId(ClientWritableXlinkConflict conflict, MountPointId parent)
        {
            MountPointId result = new MountPointId();
            result.Parent = parent;
            return result;
        }

        public static MountPointWithPath BuildXlinkMountPointWithServerPath(
            ClientWritableXlinkConflict conflict, MountPointWithPath parent)
        {
            MountPointWithPath result = MountPointWithPath.BuildWorkspaceRootMountPoint(conflict.XlinkMergeSource.repInfo);
            result.Mount.Id = BuildXlinkMountPointId(conflict, parent.Id);
            result.MountPath = conflict.SrcDiff.Path;
            result.IsRoot = false;
            return result;
        }
    }
}
