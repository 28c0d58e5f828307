// Stand-in for FillLockCandidates of the client core (Codice.Client.Common.Locks): the files of a workspace whose
// locks are to be searched, as nodes of its tree under the mount point they belong to (here only the root one).
using System.Collections.Generic;

using Codice.Client.Commands.WkTree;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.Common.Locks
{
    public static class FillLockCandidates
    {
        public static void ForTree(
            WorkspaceInfo wkInfo, Dictionary<MountPointWithPath, List<WorkspaceTreeNode>> lockCandidates)
        {
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            Dictionary<string, WorkspaceTreeNode> directories = new Dictionary<string, WorkspaceTreeNode>();
            directories["/"] = NewNode(string.Empty, null, null, repSpec);

            List<WorkspaceTreeNode> files = new List<WorkspaceTreeNode>();

            foreach (KeyValuePair<string, RevisionInfo> item in WorkspaceContent.GetLoadedTree(wkInfo))
            {
                if (item.Value.Type == EnumRevisionType.Directory)
                    continue;

                files.Add(NewNode(GetName(item.Key), item.Value,
                    GetDirectory(WorkspacePath.GetParentDirectory(item.Key), directories, repSpec), repSpec));
            }

            lockCandidates[MountPointWithPath.BuildWorkspaceRootMountPoint(repSpec)] = files;
        }

        static WorkspaceTreeNode GetDirectory(
            string cmPath, Dictionary<string, WorkspaceTreeNode> directories, RepositorySpec repSpec)
        {
            WorkspaceTreeNode result;
            if (directories.TryGetValue(cmPath, out result))
                return result;

            result = NewNode(GetName(cmPath), null,
                GetDirectory(WorkspacePath.GetParentDirectory(cmPath), directories, repSpec), repSpec);
            directories[cmPath] = result;
            return result;
        }

        static string GetName(string cmPath)
        {
            return cmPath.Substring(cmPath.LastIndexOf('/') + 1);
        }

        static WorkspaceTreeNode NewNode(
            string name, RevisionInfo revInfo, WorkspaceTreeNode parent, RepositorySpec repSpec)
        {
            WorkspaceTreeNode result = new WorkspaceTreeNode();
            result.Name = name;
            result.RevInfo = revInfo;
            result.Parent = parent;
            result.RepSpec = repSpec;
            return result;
        }
    }
}
