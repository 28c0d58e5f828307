/*
 * Holds one directory conflict's chosen resolution: the conflict, a writable xlink conflict, the
 * mount point, the resolve action and a new name.
 */
using PlasticGui;

using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Mount;

using Codice.Client.BaseCommands.Merge;

using Codice.Client.Commands.Merge;

namespace PlasticGui.WorkspaceWindow.Merge
{
    /// <summary>
    /// Being a struct, each assignment copies all five fields, so changing a copy leaves the
    /// original unchanged.
    /// </summary>
    public struct DirectoryConflictResolutionData
    {
        public DirectoryConflict Conflict;
        public ClientWritableXlinkConflict Xlink;
        public MountPoint MountPoint;
        public DirectoryConflictResolveActions Action;
        public string NewName;

        public DirectoryConflictResolutionData(
            DirectoryConflict conflict,
            ClientWritableXlinkConflict xlink,
            MountPoint mountPoint,
            DirectoryConflictResolveActions action,
            string newName)
        {
            Conflict = conflict;
            Xlink = xlink;
            MountPoint = mountPoint;
            Action = action;
            NewName = newName;
        }
    }
}
