// Stand-in for IWorkspaceTreeHandler of the client core (Codice.Client.Commands), which is not part of this project.
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Commands.Tree;
using Codice.Client.Commands.WkTree;

namespace Codice.Client.Commands
{
    public interface IWorkspaceTreeHandler
    {
        void AcquireReaderLock(WorkspaceInfo wkInfo);
        void ReleaseReaderLock(WorkspaceInfo wkInfo);

        bool HasChanges(WorkspaceInfo wkInfo);

        object GetItemIdWithMountPointIdFromPath(WorkspaceInfo wkInfo, string path, out MountPointId mountId);

        long GetLoadedChangeset(WorkspaceInfo wkInfo);

        BranchInfo TryGetWorkingBranch(WorkspaceInfo wkInfo, string clientPath);

        long GetLoadedChangeset(WorkspaceInfo wkInfo, MountPointWithPath mountPointWithPath);

        WorkspaceXlinks GetWorkspaceXlinks(WorkspaceInfo wkInfo);

        WorkspaceTreeNode WkGetWorkspaceTreeNode(WorkspaceInfo wkInfo, string path);

        WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path, bool bRecurse);

        RepositoryInfo GetRepositoryFromPath(WorkspaceInfo wkInfo, string clientPath);

        TreeChangedNode GetChangedNodeForPath(WorkspaceInfo wkInfo, string path);

        WorkspaceTreeNode GetWorkspaceContentForItem(WorkspaceInfo wkInfo, MountPointWithPath mountPoint, long itemId);

        bool IsGameUIWorkspace(WorkspaceInfo wkInfo);

        void SetAsGameUIWorkspace(WorkspaceInfo wkInfo);

        TreeChangedNode GetChangesTree(WorkspaceInfo wkInfo);
        MountPointWithPath GetMountPointFromId(WorkspaceInfo wkInfo, MountPointId mountId, bool bFromCache);
        bool IsValidCmPathForItem(WorkspaceInfo wkInfo, MountPointId parentMountId, string cmPath, long itemId);
        void InvalidateItemFinder(WorkspaceInfo wkInfo);

        MountPointWithPath GetMountPointFromPath(WorkspaceInfo wkInfo, string path);

        BranchInfo TryGetWorkingBranch(WorkspaceInfo wkInfo, MountPointWithPath mountPointWithPath);
    }
}
