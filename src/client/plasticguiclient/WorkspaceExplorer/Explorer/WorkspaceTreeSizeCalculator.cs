/*
 * Computes directory sizes for the local workspace tree and sizes of modified controlled files,
 * storing them on the nodes and in a size cache. A queue walks directories top-down, reading a
 * directory's disk listing only when it is needed. A stack then replays the visited directories in
 * reverse, so each directory is summed after its subdirectories. Unmodified controlled files take
 * their size from revision info, while changed or checked-out ones are measured on disk. When
 * private sizes are included, entries found on disk but not in the tree are added as private nodes
 * and walked too. A failure becomes an error message in the result.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.LogWrapper;
using PlasticGui;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public static class WorkspaceTreeSizeCalculator
    {
        public static CalculatedSizes CalculateSizeCacheForWorkspaceTree(
            WorkspaceInfo wkInfo,
            StatusLoader statusLoader,
            bool bExcludePrivateSizes,
            FsReader fsReader)
        {
            long lStartTime = Environment.TickCount;

            string errorMessage = null;
            SizeCache sizeCache = new SizeCache();
            ConfigurationTreeNode tree = PlasticGui.Plastic.API.GetLocalConfigurationTree(wkInfo);

            try
            {
                FillSizeCache(
                    wkInfo.ClientPath, tree,
                    statusLoader, bExcludePrivateSizes, fsReader,
                    sizeCache);
            }
            catch (Exception e)
            {
                // Sizes gathered before the failure stay in the cache and are returned together
                // with the message.
                errorMessage = ExceptionsHandler.GetCorrectExceptionMessage(e);
            }

            mLog.DebugFormat(
                "Retrieved the size for {0} directories and {1} modified files in {2} ms.",
                sizeCache.DirectorySizesCount,
                sizeCache.FileSizesCount,
                Environment.TickCount - lStartTime);

            return new CalculatedSizes(sizeCache, errorMessage);
        }

        static void FillSizeCache(
            string wkPath,
            ConfigurationTreeNode tree,
            StatusLoader statusLoader,
            bool bExcludePrivateSizes,
            FsReader fsReader,
            SizeCache sizeCache)
        {
            // An empty root with private sizes excluded needs no disk access, so zero is recorded
            // in the cache directly.
            if (!tree.HasChildren && bExcludePrivateSizes)
            {
                sizeCache.SaveDirectorySize(tree, 0);
                return;
            }

            Queue<DirWithPath> dirsToProcessContent = new Queue<DirWithPath>();
            dirsToProcessContent.Enqueue(new DirWithPath(wkPath, tree));

            // Directories are pushed in dequeue order, parents before children, so popping yields
            // children first and each directory is summed only after its subdirectories have been
            // saved.
            Stack<ConfigurationTreeNode> dirsToProcessSize = new Stack<ConfigurationTreeNode>();

            while (dirsToProcessContent.Count > 0)
            {
                DirWithPath dir = dirsToProcessContent.Dequeue();

                Dictionary<string, FsNode> fsChildren = null;
                // The listing is read always when private sizes are included; otherwise it is read
                // only for directories with many modified files, so one listing replaces many
                // per-file reads.
                if (AreFsNodesChildrenNeeded(dir.Node, statusLoader, bExcludePrivateSizes))
                    fsChildren = fsReader.GetNodesHashed(dir.Path);

                if (dir.Node.HasChildren)
                {
                    ProcessControlledChildren(
                        dir, statusLoader,
                        bExcludePrivateSizes, sizeCache, fsChildren, dirsToProcessContent);
                }

                // Controlled children were removed from fsChildren, so what remains is on disk but
                // not in the tree.
                if (!bExcludePrivateSizes && fsChildren != null && fsChildren.Count > 0)
                    ProcessPrivateChildren(dir, fsChildren, dirsToProcessContent);

                // This check runs after any private children have been added to the node.
                if (!dir.Node.HasChildren)
                {
                    SaveDirectorySize(dir.Node, 0, sizeCache);
                    continue;
                }

                dirsToProcessSize.Push(dir.Node);
            }

            while (dirsToProcessSize.Count > 0)
            {
                ConfigurationTreeNode dir = dirsToProcessSize.Pop();

                // Sums GetSize over the direct children only, because deeper levels are already
                // folded into the subdirectory sizes.
                long size = CalculateDirectorySize(dir.Children);
                SaveDirectorySize(dir, size, sizeCache);
            }
        }

        /// <summary>
        /// Stores the size on the node as well as in the cache, so both stay in step.
        /// </summary>
        static void SaveDirectorySize(ConfigurationTreeNode node, long Size, SizeCache sizeCache)
        {
            node.SetCalculatedSize(Size);
            sizeCache.SaveDirectorySize(node, Size);
        }

        static void ProcessPrivateChildren(
            DirWithPath dir,
            Dictionary<string, FsNode> fsChildren,
            Queue<DirWithPath> dirsToProcessContent)
        {
            foreach (FsNode fsNode in fsChildren.Values)
            {
                // Each leftover listing entry becomes a private node under the current directory,
                // and private subdirectories are queued so that their contents are walked as well.
                var childNode = new PrivateConfigurationTreeNode(
                    dir.Node.Mount, fsNode, dir.Path);

                dir.Node.AddChild(childNode);

                if (!childNode.IsDirectory)
                    continue;

                dirsToProcessContent.Enqueue(
                    new DirWithPath(Path.Combine(dir.Path, fsNode.Name), childNode));
            }
        }

        static void ProcessControlledChildren(
            DirWithPath dir,
            StatusLoader statusLoader,
            bool bExcludePrivateSizes,
            SizeCache sizeCache,
            Dictionary<string, FsNode> fsChildren,
            Queue<DirWithPath> dirsToProcessContent)
        {
            foreach (ConfigurationTreeNode child in dir.Node.Children)
            {
                if (!child.IsDirectory)
                {
                    CalculateControlledFileSize(
                        dir.Path, child, statusLoader, fsChildren, sizeCache);

                    // Removing matched names leaves only uncontrolled entries for
                    // ProcessPrivateChildren.
                    if (fsChildren != null)
                        fsChildren.Remove(child.Name);
                    continue;
                }

                if (fsChildren != null)
                    fsChildren.Remove(child.Name);

                // With private sizes excluded, an empty controlled directory is sized zero and is
                // not queued.
                if (bExcludePrivateSizes && !child.HasChildren)
                {
                    SaveDirectorySize(child, 0, sizeCache);
                    continue;
                }

                dirsToProcessContent.Enqueue(
                    new DirWithPath(Path.Combine(dir.Path, child.Name), child));
            }
        }

        static void CalculateControlledFileSize(
            string parentPath,
            ConfigurationTreeNode node,
            StatusLoader statusLoader,
            Dictionary<string, FsNode> fsChildren,
            SizeCache sizeCache)
        {
            // Unmodified files use the revision size, or zero without RevInfo, and are not put in
            // the size cache; only sizes measured on disk are cached.
            if (ShouldGetSizeFromRevisionInfo(node, statusLoader))
            {
                node.SetCalculatedSize(node.RevInfo == null ? 0 : node.RevInfo.Size);
                return;
            }

            long size = GetModifiedFileSize(parentPath, node, fsChildren);
            node.SetCalculatedSize(size);
            sizeCache.SaveFileSize(node, size);
        }

        static long GetModifiedFileSize(
            string parentPath,
            ConfigurationTreeNode node,
            Dictionary<string, FsNode> fsChildren)
        {
            // When the listing was read it is the only source, so a file absent from it gets size
            // 0 without any direct disk access.
            if (fsChildren != null)
            {
                FsNode fsNode;
                if (!fsChildren.TryGetValue(node.Name, out fsNode))
                    return 0;

                return fsNode.Size;
            }

            var fullPath = Path.Combine(parentPath, node.Name);
            long size;
            // On failure the error is already logged and 0 is used, so the -1 set by
            // TryGetSizeFromFileSystem never reaches the node.
            if (!TryGetSizeFromFileSystem(fullPath, out size))
                return 0;

            return size;
        }

        static bool AreFsNodesChildrenNeeded(
            ConfigurationTreeNode node,
            StatusLoader statusLoader,
            bool bExcludePrivateSizes)
        {
            if (!bExcludePrivateSizes)
                return true;

            if (!node.HasChildren)
                return false;

            // Example: with private sizes excluded, a directory holding 11 changed or checked-out
            // files exceeds the threshold of 10 and is listed once; with exactly 10, each file is
            // read on its own.
            return GetCheckedOutOrModifiedChildrenCount(node.Children, statusLoader) > MODIFIED_THRESHOLD;
        }

        static long CalculateDirectorySize(List<ConfigurationTreeNode> children)
        {
            long size = 0;

            foreach (ConfigurationTreeNode child in children)
                size += child.GetSize();

            return size;
        }

        static int GetCheckedOutOrModifiedChildrenCount(
            List<ConfigurationTreeNode> children,
            StatusLoader statusLoader)
        {
            int count = 0;

            foreach (ConfigurationTreeNode child in children)
            {
                if (child.IsDirectory)
                    continue;

                var status = statusLoader.GetStatus(child);
                // Files without a status, including every file when the status calculation failed,
                // are not counted.
                if (status == null)
                    continue;

                if (!status.IsChanged && !status.IsCheckedOut)
                    continue;

                count++;
            }

            return count;
        }

        static bool ShouldGetSizeFromRevisionInfo(
            ConfigurationTreeNode node, StatusLoader statusLoader)
        {
            var status = statusLoader.GetStatus(node);
            // A null status, meaning no snapshot yet, a failed calculation or no entry, falls back
            // to measuring the file on disk.
            return status != null && !status.IsChanged && !status.IsCheckedOut;
        }

        static bool TryGetSizeFromFileSystem(string path, out long size)
        {
            try
            {
                // This gets the current size, which might be different from the revinfo
                // size to get the 'locale' size for UI, etc...
                FileInfo fileInfo = new FileInfo(path);
                size = fileInfo.Length;
                return true;
            }
            catch (Exception ex)
            {
                mLog.ErrorFormat("There was an error retrieving the size of '{0}': {1}",
                    path, ex.Message);
                mLog.DebugFormat("StackTrace:{0}{1}", Environment.NewLine, ex.StackTrace);
                size = -1;
                return false;
            }
        }

        /// <summary>
        /// Pairs a tree node with its full disk path, so children can build their paths with a
        /// single Path.Combine.
        /// </summary>
        class DirWithPath
        {
            internal readonly string Path;
            internal readonly ConfigurationTreeNode Node;

            internal DirWithPath(string path, ConfigurationTreeNode node)
            {
                Path = path;
                Node = node;
            }
        }

        const int MODIFIED_THRESHOLD = 10;

        static readonly ILog mLog = LogManager.GetLogger("SizeCalculator");
    }
}
