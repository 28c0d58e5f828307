/*
 * Computes byte sizes for the nodes of a configuration tree and formats them for display.
 * ConfigurationTreeSizeCalculator walks the tree from the root, summing file sizes into every
 * directory and storing each total both in a SizeCache and on the node itself. CalculatedSizes
 * wraps the resulting cache, plus an error message if building it threw, and answers per-node
 * queries with -1 or an empty string when a size is unknown. SizeCache keys nodes through
 * ConfigurationTreeNodeMountItemEqualityComparer, so that comparer, not reference identity,
 * decides which nodes share an entry.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Threading;

using Codice.LogWrapper;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class CalculatedSizes
    {
        internal CalculatedSizes(
            SizeCache cache,
            string errorMessage)
        {
            mSizeCache = cache;
            mErrorMessage = errorMessage;
        }

        /// <summary>
        /// Resolution order: a private file reports its own size even when the cache failed.
        /// Otherwise an error, or a directory with no cache, gives -1. Directories come only from
        /// the cache. Other files use the file cache, then their revision size, and give -1 if
        /// neither exists.
        /// </summary>
        public long GetSize(ConfigurationTreeNode cfgNode)
        {
            long size;

            if (!cfgNode.IsDirectory)
            {
                PrivateConfigurationTreeNode privateNode =
                        cfgNode as PrivateConfigurationTreeNode;

                if (privateNode != null)
                    return privateNode.GetSize();
            }

            if (mErrorMessage != null)
                return -1;

            if (mSizeCache == null && cfgNode.IsDirectory)
                return -1;

            if (cfgNode.IsDirectory)
                return mSizeCache.TryGetDirectorySize(cfgNode, out size) ? size : -1;

            if (mSizeCache.TryGetFileSize(cfgNode, out size))
                return size;

            return cfgNode.RevInfo == null ? -1 : cfgNode.RevInfo.Size;
        }

        /// <summary>
        /// When building the cache failed, every node shows the error text instead of a size; an
        /// unknown size shows as an empty string rather than -1.
        /// </summary>
        public string GetSizeStr(ConfigurationTreeNode cfgNode)
        {
            if (mErrorMessage != null)
                return mErrorMessage;

            long size = GetSize(cfgNode);

            if (size == -1)
                return string.Empty;

            return GetNodeSizeStr(size);
        }

        static string GetNodeSizeStr(long size)
        {
            if (size == -1)
                return string.Empty;

            return SizeConverter.ConvertToSizeString(size);
        }

        readonly SizeCache mSizeCache;
        readonly string mErrorMessage;
    }

    public static class ConfigurationTreeSizeCalculator
    {
        /// <summary>
        /// An exception from the walk is caught and turned into a message, and the empty cache
        /// created beforehand is kept, so the caller receives a CalculatedSizes carrying the
        /// message instead of the exception.
        /// </summary>
        public static CalculatedSizes CalculateSizeCacheForConfigureTree(
            ConfigurationTreeNode rootTreeNode)
        {
            string errorMessage = null;
            SizeCache sizeCache = new SizeCache();
            try
            {
                sizeCache = BuildSizeCache(rootTreeNode);
            }
            catch (Exception ex)
            {
                errorMessage = ExceptionsHandler.GetCorrectExceptionMessage(ex);
            }

            return new CalculatedSizes(sizeCache, errorMessage);
        }

        /// <summary>
        /// A private node reports its own size, otherwise the revision size is used, and with
        /// neither the result is -1.
        /// </summary>
        static long GetFileNodeSize(ConfigurationTreeNode node)
        {
            if (node is PrivateConfigurationTreeNode)
                return (node as PrivateConfigurationTreeNode).GetSize();

            if (node.RevInfo != null)
                return node.RevInfo.Size;

            return -1;
        }

        internal static SizeCache BuildSizeCache(ConfigurationTreeNode rootNode)
        {
            SizeCache result = new SizeCache();

            // The elapsed milliseconds are only written to the debug log and do not affect the
            // result.
            long start = Environment.TickCount;

            FillCache(rootNode, result);

            mLog.DebugFormat("Retrieved the size for {0} directories in {1} ms.",
                result.DirectorySizesCount,
                Environment.TickCount - start);

            return result;
        }

        /// <summary>
        /// Post-order recursion: a directory's total is the sum of its files plus its
        /// subdirectories' totals. For example, files of 10 and 20 bytes plus a subdirectory
        /// holding one 5-byte file give 5 for the subdirectory and 35 for the parent. A directory
        /// already in the cache returns at once, so a node reached twice is summed only once, and a
        /// childless directory is stored as 0.
        /// </summary>
        static long FillCache(ConfigurationTreeNode rootNode, SizeCache cache)
        {
            long nodeDirSize;
            if (cache.TryGetDirectorySize(rootNode, out nodeDirSize))
                return nodeDirSize;

            nodeDirSize = 0;

            if (!rootNode.HasChildren)
            {
                cache.SaveDirectorySize(rootNode, nodeDirSize);
                rootNode.SetCalculatedSize(nodeDirSize);
                return nodeDirSize;
            }

            foreach (ConfigurationTreeNode child in rootNode.Children)
            {
                if (!child.IsDirectory)
                {
                    nodeDirSize += GetFileNodeSize(child);
                    continue;
                }

                nodeDirSize += FillCache(child, cache);
            }

            cache.SaveDirectorySize(rootNode, nodeDirSize);
            // The total is kept on the node as well as in the cache.
            rootNode.SetCalculatedSize(nodeDirSize);

            return nodeDirSize;
        }

        static readonly ILog mLog = LogManager.GetLogger("SizeCalculator");
    }

    internal class SizeCache
    {
        /// <summary>
        /// DirectorySizesCount is the figure reported in the debug log after a walk.
        /// </summary>
        internal int DirectorySizesCount { get { return mDirectorySizeCache.Count; } }
        internal int FileSizesCount { get { return mFileSizeCache.Count; } }

        internal SizeCache()
        {
            ConfigurationTreeNodeMountItemEqualityComparer comparer =
                new ConfigurationTreeNodeMountItemEqualityComparer();

            mDirectorySizeCache =
                new Dictionary<ConfigurationTreeNode, long>(comparer);

            mFileSizeCache =
                new Dictionary<ConfigurationTreeNode, long>(comparer);
        }

        internal bool TryGetDirectorySize(ConfigurationTreeNode cfgNode, out long size)
        {
            return mDirectorySizeCache.TryGetValue(cfgNode, out size);
        }

        internal bool TryGetFileSize(ConfigurationTreeNode cfgNode, out long size)
        {
            return mFileSizeCache.TryGetValue(cfgNode, out size);
        }

        internal void SaveDirectorySize(ConfigurationTreeNode cfgNode, long size)
        {
            mDirectorySizeCache[cfgNode] = size;
        }

        internal void SaveFileSize(ConfigurationTreeNode cfgNode, long size)
        {
            mFileSizeCache[cfgNode] = size;
        }

        Dictionary<ConfigurationTreeNode, long> mDirectorySizeCache;
        Dictionary<ConfigurationTreeNode, long> mFileSizeCache;
    }
}
