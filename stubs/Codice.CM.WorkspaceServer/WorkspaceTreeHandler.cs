// Stand-in for the workspace server's tree handler (Codice.CM.WorkspaceServer): guards the workspaces' metadata.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Server;
using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.Client.Commands.WkTree;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceTreeHandler : IWorkspaceTreeHandler, IWorkspaceLoadedChangesetFinder
    {
        public void AcquireReaderLock(WorkspaceInfo wkInfo)
        {
            System.Threading.Monitor.Enter(mLock);
        }

        public void ReleaseReaderLock(WorkspaceInfo wkInfo)
        {
            System.Threading.Monitor.Exit(mLock);
        }

        readonly object mLock = new object();

        public bool HasChanges(WorkspaceInfo wkInfo)
        {
            return WorkspaceContent.GetChanges(wkInfo, WorkspaceStatusOptions.FindChanged |
                WorkspaceStatusOptions.FindLocallyDeleted | WorkspaceStatusOptions.CalculateLocalMoves).Count > 0;
        }

        public object GetItemIdWithMountPointIdFromPath(WorkspaceInfo wkInfo, string path, out MountPointId mountId)
        {
            mountId = new MountPointWithPath().Id;

            RevisionInfo loaded;
            if (!WorkspaceContent.GetLoadedTree(wkInfo).TryGetValue(WorkspaceContent.GetServerPath(wkInfo, path), out loaded))
                return null;

            return loaded.ItemId;
        }

        public long GetLoadedChangeset(WorkspaceInfo wkInfo)
        {
            return WorkspaceContent.GetLoadedChangeset(wkInfo);
        }

        public BranchInfo TryGetWorkingBranch(WorkspaceInfo wkInfo, string clientPath)
        {
            return WorkspaceContent.GetRepository(wkInfo).GetBranch(WorkspaceStore.GetBranchName(wkInfo));
        }

        public long GetLoadedChangeset(WorkspaceInfo wkInfo, MountPointWithPath mountPointWithPath)
        {
            return WorkspaceContent.GetLoadedChangeset(wkInfo);
        }

        public WorkspaceXlinks GetWorkspaceXlinks(WorkspaceInfo wkInfo)
        {
            // One entry per xlink added or edited in the workspace or in its loaded tree.
            WorkspaceXlinks result = new WorkspaceXlinks();
            foreach (string xlink in WorkspaceContent.GetXlinkPaths(wkInfo))
                result.GetXLinksList().Add(new WorkspaceXlink());
            return result;
        }

        public WorkspaceTreeNode WkGetWorkspaceTreeNode(WorkspaceInfo wkInfo, string path)
        {
            RevisionInfo revInfo;
            if (!WorkspaceContent.GetLoadedTree(wkInfo).TryGetValue(
                    WorkspaceContent.GetServerPath(wkInfo, path), out revInfo))
                return null;

            WorkspaceTreeNode result = new WorkspaceTreeNode();
            result.RevInfo = revInfo;
            return result;
        }

        // The item at the path with its children (their children too when recursive).
        public WorkspaceTreeNode GetWorkspaceTree(WorkspaceInfo wkInfo, string path, bool bRecurse)
        {
            WorkspaceTreeNode result = new Codice.Client.BaseCommands.BaseCommandsImpl().GetWorkspaceTree(
                wkInfo, path, false);

            if (result == null || !bRecurse)
                return result;

            for (int i = 0; i < result.Children.Count; i++)
            {
                if (!result.Children[i].HasChildren)
                    continue;

                result.Children[i] = GetWorkspaceTree(
                    wkInfo, System.IO.Path.Combine(path, result.Children[i].Name), true);
                result.Children[i].Parent = result;
            }

            return result;
        }

        public RepositoryInfo GetRepositoryFromPath(WorkspaceInfo wkInfo, string clientPath)
        {
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            return RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).Info;
        }

        public TreeChangedNode GetChangedNodeForPath(WorkspaceInfo wkInfo, string path)
        {
            // The changed paths at or under the path; none there gives no node.
            string serverPath = WorkspaceContent.GetServerPath(wkInfo, path);
            string prefix = serverPath == "/" ? "/" : serverPath + "/";

            TreeChangedNode result = new TreeChangedNode();
            foreach (string changed in WorkspaceTreeLoader.UnsafeGetInternalChangedTree(wkInfo).ChangedPaths)
            {
                if (changed == serverPath || changed.StartsWith(prefix, StringComparison.Ordinal))
                    result.ChangedPaths.Add(changed);
            }

            return result.ChangedPaths.Count == 0 ? null : result;
        }

        public WorkspaceTreeNode GetWorkspaceContentForItem(WorkspaceInfo wkInfo, MountPointWithPath mountPoint, long itemId)
        {
            foreach (RevisionInfo revInfo in WorkspaceContent.GetLoadedTree(wkInfo).Values)
            {
                if (revInfo.ItemId != itemId)
                    continue;

                WorkspaceTreeNode result = new WorkspaceTreeNode();
                result.RevInfo = revInfo;
                return result;
            }

            return null;
        }

        // A Gluon (partial) workspace has the plastic.gluon mark in its metadata folder.
        public bool IsGameUIWorkspace(WorkspaceInfo wkInfo)
        {
            return System.IO.File.Exists(GetGameUIFile(wkInfo));
        }

        public void SetAsGameUIWorkspace(WorkspaceInfo wkInfo)
        {
            System.IO.File.WriteAllText(GetGameUIFile(wkInfo), string.Empty);
        }

        static string GetGameUIFile(WorkspaceInfo wkInfo)
        {
            return System.IO.Path.Combine(wkInfo.ClientPath, WorkspaceStore.METADATA_FOLDER, "plastic.gluon");
        }

        // Only the workspace root is a mount point here.
        public MountPointWithPath GetMountPointFromId(WorkspaceInfo wkInfo, MountPointId mountId, bool bFromCache)
        {
            return MountPointWithPath.BuildWorkspaceRootMountPoint(WorkspaceStore.GetRepositorySpec(wkInfo));
        }

        public bool IsValidCmPathForItem(WorkspaceInfo wkInfo, MountPointId parentMountId, string cmPath, long itemId)
        {
            RevisionInfo revision;
            return WorkspaceContent.GetLoadedTree(wkInfo).TryGetValue(cmPath, out revision) && revision.ItemId == itemId;
        }

        public void InvalidateItemFinder(WorkspaceInfo wkInfo)
        {
        }

        public TreeChangedNode GetChangesTree(WorkspaceInfo wkInfo)
        {
            return WorkspaceTreeLoader.UnsafeGetInternalChangedTree(wkInfo);
        }

        public MountPointWithPath GetMountPointFromPath(WorkspaceInfo wkInfo, string path)
        {
            if (WorkspaceStore.FindFromPath(path) == null)
                return null;

            MountPointWithPath result = new MountPointWithPath();
            result.RepSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            result.Mount = new MountPoint();
            return result;
        }

        public BranchInfo TryGetWorkingBranch(WorkspaceInfo wkInfo, MountPointWithPath mountPointWithPath)
        {
            return Codice.CM.Server.RepositoryServer.Get().GetRepository(
                mountPointWithPath.RepSpec.Server, mountPointWithPath.RepSpec.Name).FindBranch(
                    WorkspaceStore.GetBranchName(wkInfo));
        }
    }
}
