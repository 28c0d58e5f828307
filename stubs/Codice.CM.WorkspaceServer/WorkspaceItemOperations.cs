// Stand-in for the workspace server's add, move and delete of items (Codice.CM.WorkspaceServer): they act on the
// workspace folder and keep the added and moved items with the pending changes (WorkspaceContent).
using System.Collections.Generic;
using System.IO;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Commands.WkTree;
using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer
{
    public static class WorkspaceItemOperations
    {
        public static WkAddResult Add(WorkspaceInfo wkInfo, string[] paths, bool bRecurse)
        {
            Dictionary<string, RevisionInfo> tree = WorkspaceContent.GetLoadedTree(wkInfo);
            List<AddWorkspaceTreeNode> nodes = new List<AddWorkspaceTreeNode>();

            foreach (string path in paths)
            {
                if (!File.Exists(path) && !Directory.Exists(path))
                    throw new CmException("ITEM_NOT_FOUND", new object[] { path });

                WorkspaceTreeNode node = AddItem(wkInfo, tree, path, bRecurse);
                if (node == null)
                    continue;

                AddWorkspaceTreeNode added = new AddWorkspaceTreeNode();
                added.Node = node;
                added.RootPath = Path.GetDirectoryName(Path.GetFullPath(path));
                nodes.Add(added);
            }

            WkAddResult result = new WkAddResult();
            result.AddWkTreeNode = nodes.ToArray();
            return result;
        }

        static WorkspaceTreeNode AddItem(
            WorkspaceInfo wkInfo, Dictionary<string, RevisionInfo> tree, string path, bool bRecurse)
        {
            WorkspaceTreeNode result = new WorkspaceTreeNode();
            result.Name = Path.GetFileName(Path.GetFullPath(path));
            result.RevInfo = new RevisionInfo();
            result.Children = new List<WorkspaceTreeNode>();

            if (File.Exists(path))
            {
                if (tree.ContainsKey(WorkspaceContent.GetServerPath(wkInfo, path)))
                    return null;

                result.RevInfo.Type = EnumRevisionType.Text;
                WorkspaceContent.AddAdded(wkInfo, path);
                return result;
            }

            result.RevInfo.Type = EnumRevisionType.enDirectory;

            if (!bRecurse)
                return result;

            foreach (string child in Directory.EnumerateFileSystemEntries(path))
            {
                WorkspaceTreeNode childNode = AddItem(wkInfo, tree, child, bRecurse);
                if (childNode != null)
                    result.Children.Add(childNode);
            }

            result.HasChildren = result.Children.Count > 0;
            return result;
        }

        // Moves a file or directory on disk; its controlled files are kept as moved.
        public static void Move(WorkspaceInfo wkInfo, string source, string destination)
        {
            if (File.Exists(destination) || Directory.Exists(destination))
                throw new CmException("ITEM_ALREADY_EXISTS", new object[] { destination });

            Dictionary<string, RevisionInfo> tree = WorkspaceContent.GetLoadedTree(wkInfo);

            if (File.Exists(source))
            {
                File.Move(source, destination);
                if (tree.ContainsKey(WorkspaceContent.GetServerPath(wkInfo, source)))
                    WorkspaceContent.AddMove(wkInfo, source, destination);
                return;
            }

            if (!Directory.Exists(source))
                throw new CmException("ITEM_NOT_FOUND", new object[] { source });

            string[] files = Directory.GetFiles(source, "*", SearchOption.AllDirectories);
            Directory.Move(source, destination);

            foreach (string file in files)
            {
                if (tree.ContainsKey(WorkspaceContent.GetServerPath(wkInfo, file)))
                    WorkspaceContent.AddMove(wkInfo, file,
                        Path.Combine(destination, Path.GetRelativePath(source, file)));
            }
        }

        // Removes controlled items from disk, or keeps them there as private files; their files read as deleted
        // until checked in or undone.
        public static void Delete(
            WorkspaceInfo wkInfo, List<string> paths, DeleteModifiers options, DeleteProgress progress)
        {
            bool bRemoveFromDisk = (options &
                (DeleteModifiers.RemoveItemsFromDisk | DeleteModifiers.ForceLocalDeletion)) != 0;
            Dictionary<string, RevisionInfo> tree = WorkspaceContent.GetLoadedTree(wkInfo);

            foreach (string path in paths)
            {
                progress.CurrentItem = path;

                if (!File.Exists(path) && !Directory.Exists(path))
                    throw new CmException("ITEM_NOT_FOUND", new object[] { path });

                if (!bRemoveFromDisk)
                    KeepDeleted(wkInfo, tree, WorkspaceContent.GetServerPath(wkInfo, path));
                else if (Directory.Exists(path))
                    Directory.Delete(path, true);
                else
                    File.Delete(path);

                progress.DeletedItems++;
            }
        }

        static void KeepDeleted(WorkspaceInfo wkInfo, Dictionary<string, RevisionInfo> tree, string serverPath)
        {
            foreach (KeyValuePair<string, RevisionInfo> item in tree)
            {
                if (item.Value.Type != EnumRevisionType.Directory &&
                    (item.Key == serverPath || item.Key.StartsWith(serverPath.TrimEnd('/') + "/")))
                    WorkspaceContent.AddDeleted(wkInfo, WorkspaceContent.GetLocalPath(wkInfo, item.Key));
            }
        }
    }
}
