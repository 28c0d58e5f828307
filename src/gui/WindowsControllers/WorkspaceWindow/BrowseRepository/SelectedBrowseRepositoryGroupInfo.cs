/*
 * Summarizes the nodes selected in the repository browser for menus and filter-pattern actions.
 * BuildFromSelection records the item count and whether any directory is selected. It then walks
 * every node to find the name, extension and slash-prefixed path they all share, and to flag
 * whether any selected item is cloaked in the workspace. Each shared value is cleared to null as
 * soon as one node differs. Cloak checks map each node onto the workspace's client path and
 * resolve symlinks first.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.FsNodeReaders;
using PlasticGui.WorkspaceWindow.Items;

namespace PlasticGui.WorkspaceWindow.BrowseRepository
{
    public class SelectedBrowseRepositoryGroupInfo
    {
        public bool IsDirectorySelection;
        public int SelectedItemsCount;
        public FilesFilterPatternsInfo FilterInfo;

        public SelectedBrowseRepositoryGroupInfo()
        {
            FilterInfo = new FilesFilterPatternsInfo();
        }

        public static SelectedBrowseRepositoryGroupInfo BuildFromSelection(
            List<BrowseRepositoryTreeNode> selectedNodes,
            WorkspaceInfo wkInfo)
        {
            SelectedBrowseRepositoryGroupInfo result = new SelectedBrowseRepositoryGroupInfo()
            {
                IsDirectorySelection = HasDirectories(selectedNodes),
                SelectedItemsCount = selectedNodes.Count
            };

            // An empty selection returns with only the count and the directory flag set, and a
            // default FilterInfo.
            if (selectedNodes.Count == 0)
                return result;

            // Values are seeded from the first node, and every node is rescanned, including the
            // first. One mismatch nulls a value, and it then stays null. Example: selecting "a.cs"
            // and "b.cs" leaves CommonName and CommonFullPath null but keeps CommonExtension
            // ".cs".
            result.FilterInfo.CommonName = selectedNodes[0].Node.Name;
            result.FilterInfo.CommonExtension = Path.GetExtension(
                GetFullPath(selectedNodes[0].RelativePath, wkInfo));
            // Relative paths have no leading slash, so one is added; the root, whose relative path
            // is empty, becomes "/".
            result.FilterInfo.CommonFullPath = "/" + selectedNodes[0].RelativePath;

            foreach (BrowseRepositoryTreeNode node in selectedNodes)
            {
                result.FilterInfo.IsAnyCloakedSelected |= IsCloaked(wkInfo, node);

                if (result.FilterInfo.CommonName != node.Node.Name)
                    result.FilterInfo.CommonName = null;

                if (result.FilterInfo.CommonExtension !=
                    Path.GetExtension(GetFullPath(node.RelativePath, wkInfo)))
                    result.FilterInfo.CommonExtension = null;

                if (result.FilterInfo.CommonFullPath != "/" + node.RelativePath)
                    result.FilterInfo.CommonFullPath = null;
            }

            return result;
        }

        public static bool HasDirectories(List<BrowseRepositoryTreeNode> nodes)
        {
            return nodes.Any(node => BrowseRepositoryInfoView.IsDirectory(node.Node));
        }

        /// <summary>
        /// An empty relative path means the root, which maps to the workspace's client path itself.
        /// </summary>
        static string GetFullPath(string relativePath, WorkspaceInfo wkInfo)
        {
            if (string.IsNullOrEmpty(relativePath))
                return wkInfo.ClientPath;

            return WorkspacePath.ConcatWorkspacePath(wkInfo.ClientPath, relativePath);
        }

        static bool IsCloaked(WorkspaceInfo wkInfo, BrowseRepositoryTreeNode node)
        {
            if (node == null)
                return false;

            CloakedFilesFilter cloakedFilter = FilterManager.Get().GetCloakedFilter();

            // For symlinks, the cloak check runs on the path returned by Platform.GetSymLinkPath
            // rather than on the link's own workspace path.
            string fullPath = GetFullPathAndResolveSymlinks(wkInfo, node);

            return cloakedFilter.IsCloaked(fullPath);
        }

        static string GetFullPathAndResolveSymlinks(
            WorkspaceInfo wkInfo, BrowseRepositoryTreeNode node)
        {
            string fullPath = WorkspacePath.ConcatWorkspacePath(
                wkInfo.ClientPath, node.RelativePath);

            if (IsSymlink(node))
                fullPath = Platform.GetSymLinkPath(fullPath);

            return fullPath;
        }

        static bool IsSymlink(BrowseRepositoryTreeNode node)
        {
            return node.Node != null ?
                node.Node.RevInfo.Type == Codice.CM.Common.EnumRevisionType.enLink :
                node.Node.IsSymlink();
        }
    }
}
