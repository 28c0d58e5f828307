// Stand-in for IWorkspaceLoadedChangesetFinder of the client core (Codice.Client.Commands): the changeset loaded in a
// mount point of a workspace.
using Codice.CM.Common;
using Codice.CM.Common.Mount;

namespace Codice.Client.Commands
{
    public interface IWorkspaceLoadedChangesetFinder
    {
        long GetLoadedChangeset(WorkspaceInfo wkInfo, MountPointWithPath mountPointWithPath);
    }
}
