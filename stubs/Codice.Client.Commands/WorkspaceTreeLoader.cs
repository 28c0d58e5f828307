// Stand-in for WorkspaceTreeLoader of the client core (Codice.Client.Commands): the children of a workspace directory, controlled and private.
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.WorkspaceServer;
using Codice.Client.Commands.Tree;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Trees;

using Codice.CM.WorkspaceServer;

namespace Codice.Client.Commands
{
    public static class WorkspaceTreeLoader
    {
        public static TreeChangedNode UnsafeGetInternalChangedTree(WorkspaceInfo wkInfo)
        {
            TreeChangedNode result = new TreeChangedNode();
            foreach (Codice.Client.BaseCommands.ChangeInfo change in WorkspaceContent.GetChanges(wkInfo,
                WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted |
                WorkspaceStatusOptions.FindPrivates | WorkspaceStatusOptions.CalculateLocalMoves))
            {
                result.ChangedPaths.Add(WorkspaceContent.GetServerPath(wkInfo, change.Path));
                if (change.OldPath != null)
                    result.ChangedPaths.Add(WorkspaceContent.GetServerPath(wkInfo, change.OldPath));
            }
            return result;
        }

        // Only the workspace root is a mount point here.
        public static MountPoint GetMountPointFromPath(WorkspaceInfo wkInfo, string path)
        {
            MountPoint result = LocalTreeLoader.BuildRootMount();
            result.RepSpec = WorkspaceStore.GetRepositorySpec(wkInfo);
            return result;
        }

        public static ConfigurationTreeNode GetRoot(WorkspaceInfo wkInfo)
        {
            return LocalTreeLoader.GetLocalConfigurationTree(wkInfo);
        }

        public static List<ConfigurationTreeNode> GetChildren(WorkspaceInfo wkInfo, MountPoint mount, string path, bool bOnlyControlled, FsReader fsReader)
        {
            Dictionary<string, RevisionInfo> tree = WorkspaceLoadedTree.Get(wkInfo);
            string serverPath = WorkspaceLoadedTree.GetServerPath(wkInfo, path);

            List<ConfigurationTreeNode> result = new List<ConfigurationTreeNode>();

            if (tree.ContainsKey(serverPath))
            {
                ConfigurationTreeNode node = LocalTreeLoader.BuildNode(tree, serverPath, string.Empty, mount);
                if (node.Children != null)
                    result.AddRange(node.Children);
            }

            if (bOnlyControlled || !Directory.Exists(path))
                return result;

            foreach (string entry in Directory.EnumerateFileSystemEntries(path))
            {
                string name = Path.GetFileName(entry);

                if (WorkspaceLoadedTree.IsMetadata(wkInfo, entry)
                    || result.Exists(child => child.Name == name))
                    continue;

                result.Add(new PrivateConfigurationTreeNode(
                    mount, (fsReader ?? new FsReader()).GetFsNodeFromPath(entry), path));
            }

            result.Sort((x, y) => string.CompareOrdinal(x.Name, y.Name));
            return result;
        }
    }
}
