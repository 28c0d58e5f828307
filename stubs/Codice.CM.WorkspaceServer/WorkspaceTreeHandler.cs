// Stand-in for the workspace server's tree handler (Codice.CM.WorkspaceServer): guards the workspaces' metadata.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.Client.Commands;
using Codice.Client.Commands.Tree;
using Codice.Client.Commands.WkTree;

namespace Codice.CM.WorkspaceServer
{
    public class WorkspaceTreeHandler : IWorkspaceTreeHandler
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
            throw new NotSupportedException("HasChanges is not stood in");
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
            throw new NotSupportedException("GetLoadedChangeset is not stood in");
        }

        public WorkspaceXlinks GetWorkspaceXlinks(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetWorkspaceXlinks is not stood in");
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

        public RepositoryInfo GetRepositoryFromPath(WorkspaceInfo wkInfo, string clientPath)
        {
            throw new NotSupportedException("GetRepositoryFromPath is not stood in");
        }

        public TreeChangedNode GetChangedNodeForPath(WorkspaceInfo wkInfo, string path)
        {
            throw new NotSupportedException("GetChangedNodeForPath is not stood in");
        }

        public WorkspaceTreeNode GetWorkspaceContentForItem(WorkspaceInfo wkInfo, MountPointWithPath mountPoint, long itemId)
        {
            throw new NotSupportedException("GetWorkspaceContentForItem is not stood in");
        }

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

        public TreeChangedNode GetChangesTree(WorkspaceInfo wkInfo)
        {
            throw new NotSupportedException("GetChangesTree is not stood in");
        }
    }
}
