/*
 * Builds a lazily expanded view of a workspace's items, merging the version-controlled tree
 * returned by Plastic.API with entries read from the local file system through FsReader. Reload
 * must run first, because it creates the root node that path lookups, sorting and selection
 * summaries all start from. Asking for a node's children or count expands it on first access:
 * controlled children are fetched, file-system entries are added, and the children are sorted with
 * the comparer last set by Sort. On dynamic workspaces, file states are then filled in through a
 * thread waiter, after which the status column is redrawn.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common.VfsCommunication;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class ExpandedTree : IPlasticTree
    {
        public ExpandedTree(
            WorkspaceInfo wkInfo,
            LockStatusCache lockStatusCache,
            Action redrawStatusColumnAction)
        {
            mWkInfo = wkInfo;
            mLockStatusCache = lockStatusCache;
            // The separator is taken once from the client path and used for every split and child
            // insertion during the tree's life.
            mDirectorySeparator = WorkspacePath.GetDirectorySeparator(mWkInfo.ClientPath);
            mRedrawStatusColumnAction = redrawStatusColumnAction;
        }
        public void Reload()
        {
            // Replaces the whole tree with a freshly expanded root. The comparer and sort
            // direction are kept, so the new root's children come back in the current order.
            mRootNode = CreateRootNode();
        }

        internal void SetRootNodeForTesting(ExpandedTreeNode rootNode)
        {
            mRootNode = rootNode;
        }

        public ExpandedTreeNode GetRootNode()
        {
            return mRootNode;
        }

        public ExpandedTreeNode GetChild(ExpandedTreeNode parent, int index)
        {
            ExpandNodeIfNotExpanded(parent);
            ExpandedTreeNode result = parent.GetChild(index);
            // Only this index overload queues the child's branch for loading, so GetBranchName can
            // later find its name in the cache.
            QueueBranchLoadIfNecessary(result);
            return result;
        }

        public ExpandedTreeNode GetChild(ExpandedTreeNode parent, string name)
        {
            ExpandNodeIfNotExpanded(parent);
            return parent.GetChild(name);
        }

        public void ExpandNodeIfNotExpanded(ExpandedTreeNode node)
        {
            if (node.Expanded())
                return;

            ExpandNode(node);
        }

        public void ReloadNode(ExpandedTreeNode node)
        {
            node.ClearChildren();
            // ExpandNode is called directly rather than through ExpandNodeIfNotExpanded, so
            // children are fetched again whatever the node reports from Expanded.
            ExpandNode(node);
        }

        public void QueueBranchLoadIfNecessary(ExpandedTreeNode node)
        {
            // Private items have no controlled node and so no branch to queue.
            if (node.ControlledNode == null)
                return;

            BranchInfoCache.QueueBranchToLoad(
                node.ControlledNode.RepSpec,
                node.ControlledNode.RevInfo.BranchId);
        }

        public int GetChildrenCount(ExpandedTreeNode node)
        {
            if (node == null)
                return 0;

            ExpandNodeIfNotExpanded(node);
            return node.GetChildrenCount();
        }

        public ExpandedTreeNode GetNodeFromRelativePath(string relativePath)
        {
            // Both an empty string and "." mean the workspace root.
            if (relativePath == "" || relativePath == ".")
                return mRootNode;

            // Empty entries are kept, so a doubled or trailing separator produces an empty segment
            // that is looked up as a child name. For example, "src/lib/a.cs" with '/' gives
            // ["src", "lib", "a.cs"].
            string[] dirs = relativePath.Split(mDirectorySeparator);

            ExpandedTreeNode node = mRootNode;
            foreach (string dir in dirs)
            {
                // Each directory on the way is expanded before its child is looked up, so
                // unvisited directories load on demand. The first segment with no matching child
                // makes the whole lookup return null.
                ExpandNodeIfNotExpanded(node);

                node = node.GetChild(dir);

                if (node == null)
                    return null;
            }
            return node;
        }

        public string GetFullPath(ExpandedTreeNode node)
        {
            // A null node resolves to the root's path.
            if (node == null)
                return GetFullPath(mRootNode.RelativePath);

            return GetFullPath(node.RelativePath);
        }

        public DiffInfo GetDiffInfoForDiffWithPrevious(ExpandedTreeNode node)
        {
            if (node == null)
                return null;

            if (node.ControlledNode == null)
                return null;

            string localWorkspaceItemPath = WorkspacePath.ConcatWorkspacePath(
                mWkInfo.ClientPath, node.RelativePath);

            // The selector is the local path, then the cached branch name, then "#" and the
            // changeset. If the branch is not cached yet, GetBranchName yields an empty string and
            // the selector carries no branch part.
            string rightSelector = localWorkspaceItemPath
                + GetBranchName(node) + "#"
                + node.ControlledNode.RevInfo.ChangesetToString();

            string leftSelector = rightSelector;
            // When the item exists on disk, the left side becomes the plain local path. Otherwise
            // both sides use the same revision selector.
            if (ExpandedTreeNode.IsOnDisk(node))
                leftSelector = localWorkspaceItemPath;

            string extension = Path.GetExtension(localWorkspaceItemPath);

            return Plastic.API.BuildDiffInfoForDiffWithPrevious(
                leftSelector, rightSelector, localWorkspaceItemPath, extension, mWkInfo);
        }

        public static string GetBranchName(ExpandedTreeNode node)
        {
            // Only reads the cache and never loads. An empty string comes back for private nodes
            // and for branches not yet loaded through QueueBranchToLoad.
            WorkspaceTreeNode wkNode = node.ControlledNode;

            if (wkNode == null)
                return string.Empty;

            string branchName;
            if (!BranchInfoCache.TryGetCachedBranchName(
                    wkNode.RepSpec, wkNode.RevInfo.BranchId, out branchName))
                return string.Empty;

            return branchName;
        }

        public SelectedPathsGroupInfo GetSelectedGroupInfo(List<ExpandedTreeNode> nodes)
        {
            if (nodes.Count == 0)
                return new SelectedPathsGroupInfo();

            SelectedPathsGroupInfo result = new SelectedPathsGroupInfo();
            result.FilterInfo = new FilesFilterPatternsInfo();

            result.SelectedCount = nodes.Count;
            // This flag starts true and is ANDed for every node. The other Is* flags start from
            // their defaults and are ORed.
            result.IsCheckedoutEverySelected = true;
            result.FirstIsControlled = nodes[0].ControlledNode != null;
            result.FirstIsDirectory = ExpandedTreeNode.IsDirectory(nodes[0]);
            result.FirstIsXlink = XlinkWorkspaceTreeNode.IsXlinkWkNode(nodes[0].ControlledNode);

            // The common name, extension and path are seeded from the first node and set to null
            // as soon as any node differs. For example, "a/x.cs" and "b/y.cs" keep ".cs" as the
            // extension but null the name and the path.
            result.FilterInfo.CommonName = ExpandedTreeNode.GetName(nodes[0]);
            result.FilterInfo.CommonExtension = Path.GetExtension(GetFullPath(nodes[0]));
            result.FilterInfo.CommonFullPath = "/" + nodes[0].RelativePath;

            foreach (ExpandedTreeNode node in nodes)
            {
                result.IsRootSelected |= mRootNode.RelativePath == node.RelativePath;
                result.IsAnyPrivateSelected |= node.ControlledNode == null;
                result.IsAnyAddedSelected |= ExpandedTreeNode.IsAdded(node);
                result.IsAnyDirectorySelected |= !ExpandedTreeNode.IsSymlink(node) && ExpandedTreeNode.IsDirectory(node);
                result.IsAnyCheckedoutSelected |= ExpandedTreeNode.IsCheckedout(node);
                result.IsAnyBinSelected |= ExpandedTreeNode.IsBin(node);
                result.IsAnyTextSelected |= ExpandedTreeNode.IsText(node);
                result.IsCheckedoutEverySelected &= ExpandedTreeNode.IsCheckedout(node);
                result.HasCutItems = MoveOperation.HasCutItems;

                // With MAX_ITEMS_TO_CALCULATE_MENU (1000) or more nodes selected, these flags are
                // not computed and keep their defaults.
                if (nodes.Count < MAX_ITEMS_TO_CALCULATE_MENU)
                {
                    result.IsAnyItemOutsideWorkspace |= !ExpandedTreeNode.IsInWorkspace(node);
                    result.IsAnyCheckedinSelected |= IsCheckedin(node);

                    result.FilterInfo.IsAnyIgnoredSelected |= node.IsIgnored;
                    result.FilterInfo.IsAnyCloakedSelected |= node.IsCloaked;
                    result.FilterInfo.IsAnyHiddenChangedSelected |= node.IsHiddenChanged;
                }

                if (result.FilterInfo.CommonName != ExpandedTreeNode.GetName(node))
                    result.FilterInfo.CommonName = null;
                if (result.FilterInfo.CommonExtension != Path.GetExtension(GetFullPath(node)))
                    result.FilterInfo.CommonExtension = null;
                if (result.FilterInfo.CommonFullPath != "/" + node.RelativePath)
                    result.FilterInfo.CommonFullPath = null;
            }

            // Counts the children of the first selected node, and only when the root is among the
            // selection.
            result.IsEmptyWorkspace = result.IsRootSelected && nodes[0].GetChildren().Count == 0;

            return result;
        }

        public bool IsRootNode(string path)
        {
            return PathHelper.IsSamePath(mWkInfo.ClientPath, path);
        }

        public string GetRelativePath(string path)
        {
            return WorkspacePath.GetWorkspaceRelativePath(
                mWkInfo.ClientPath, path);
        }

        public void Sort(string key, bool bAscending)
        {
            // The comparer and direction are stored so that nodes expanded later sort the same
            // way. All children loaded so far are then re-sorted recursively from the root.
            mCurrentComparer = new ExpandedNodesComparer(mWkInfo, key, mLockStatusCache);
            mIsAscendingSortOrder = bAscending;
            Sort(mRootNode);
        }

        // CAUTION: this method should only be used from test code since
        // it will not 'expand' the not-loaded-yet nodes
        public ExpandedTreeNode GetNodeFromRelativePathWithoutExpansionForTesting(string relativePath)
        {
            if (string.IsNullOrEmpty(relativePath) || relativePath == ".")
                return mRootNode;

            // Unlike GetNodeFromRelativePath, empty segments are dropped here, so "a//b" resolves
            // like "a/b".
            string[] parts = relativePath.Split(
                new[] { mDirectorySeparator }, StringSplitOptions.RemoveEmptyEntries);

            ExpandedTreeNode node = mRootNode;
            foreach (string dir in parts)
            {
                node = node.GetChild(dir);

                if (node == null)
                    return null;
            }
            return node;
        }

        int IPlasticTree.GetNodesCount()
        {
            // Through this interface the tree exposes only its root as a top-level node.
            return 1;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTree.GetNodes()
        {
            return new List<IPlasticTreeNode>{
                mRootNode
            };
        }

        /// <summary>
        /// Filtering through the interface leaves the tree unchanged.
        /// </summary>
        void IPlasticTree.Filter(Filter filter, List<string> columnNames)
        {
        }

        ExpandedTreeNode CreateRootNode()
        {
            // The root's controlled data comes from the client path. Its branch is queued, and the
            // node is expanded at once so its children exist before any caller reads them.
            WorkspaceTreeNode wkRootNode = Plastic.API.GetWorkspaceTree(mWkInfo, mWkInfo.ClientPath);

            BranchInfoCache.QueueBranchToLoad(wkRootNode.RepSpec, wkRootNode.RevInfo.BranchId);

            ExpandedTreeNode result = ExpandedTreeNode.CreateRootNode(
                wkRootNode, mFsReader.GetFsNodeFromPath(mWkInfo.ClientPath), mWkInfo);

            ExpandNode(result);
            return result;
        }

        void ExpandNode(ExpandedTreeNode node)
        {
            string nodeFullPath = GetFullPath(node.RelativePath);

            // Directories that are symlinks, or that sit inside one, use a path resolved by
            // Platform.GetPath. Both the controlled tree and the file-system entries are read from
            // that resolved path.
            if (ExpandedTreeNode.IsDirectory(node)
                && (ExpandedTreeNode.IsSymlink(node) || ExpandedTreeNode.IsNodeInsideSymlink(node)))
            {
                nodeFullPath = Codice.Client.Common.Platform.GetPath(nodeFullPath);
                ExpandSymlinkDirectoryNode(node, nodeFullPath);
                ExpandDirectoryNode(node, nodeFullPath, mWkInfo);
                return;
            }

            // Private items get only file-system children, and only when they are directories.
            if (node.ControlledNode == null)
            {
                if (!ExpandedTreeNode.IsDirectory(node))
                    return;

                ExpandDirectoryNode(node, nodeFullPath, mWkInfo);
                return;
            }

            // Controlled items expand only when their revision is a directory; files keep no
            // children.
            if (node.ControlledNode.RevInfo.Type != EnumRevisionType.enDirectory)
                return;

            ExpandControlledDirectoryNode(node, nodeFullPath);
            ExpandDirectoryNode(node, nodeFullPath, mWkInfo);
        }

        void ExpandSymlinkDirectoryNode(
            ExpandedTreeNode node,
            string nodeFullPath)
        {
            WorkspaceTreeNode symlinkTreeNode =
                Plastic.API.GetWorkspaceTree(mWkInfo, nodeFullPath);

            // Tolerates a null tree for the symlink path. In that case only file-system entries
            // are added afterwards.
            if (symlinkTreeNode != null && symlinkTreeNode.HasChildren)
            {
                node.AddControlledChildren(
                    symlinkTreeNode.Children,
                    symlinkTreeNode.ChildrenCount,
                    mDirectorySeparator,
                    mWkInfo);
            }

            return;
        }

        void ExpandControlledDirectoryNode(
            ExpandedTreeNode node,
            string nodeFullPath)
        {
            // Controlled children are added before ExpandDirectoryNode adds file-system entries
            // for the same path.
            WorkspaceTreeNode wkNode = Plastic.API.GetWorkspaceTree(mWkInfo, nodeFullPath);

            if (wkNode.HasChildren)
            {
                node.AddControlledChildren(
                    wkNode.Children, wkNode.ChildrenCount, mDirectorySeparator, mWkInfo);
            }
        }

        void ExpandDirectoryNode(
            ExpandedTreeNode node,
            string nodeFullPath,
            WorkspaceInfo wkInfo)
        {
            node.AddFSNodes(mFsReader.GetNodes(nodeFullPath), mDirectorySeparator, wkInfo);

            // Sorting runs last, so controlled and file-system children are ordered together.
            CalculateVfsSizes(node);

            Sort(node);
        }

        void CalculateVfsSizes(ExpandedTreeNode node)
        {
            // File states apply only to dynamic workspaces; on other workspaces they are left
            // untouched.
            if (!mWkInfo.IsDynamic)
                return;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            // The first delegate fills the states and the second runs afterwards to trigger a
            // redraw. The children list is read when the first delegate runs, not when it is
            // queued.
            waiter.Execute(
                delegate ()
                {
                    foreach (ExpandedTreeNode child in node.GetChildren())
                    {
                        // Directories are skipped. Files whose state cannot be read are set to
                        // VfsFileState.None.
                        if (ExpandedTreeNode.IsDirectory(child))
                            continue;

                        if (GetVfsFileState.TryGet(
                            GetFullPath(child), out child.VfsFileState))
                            continue;

                        child.VfsFileState = VfsFileState.None;
                    }
                },
                delegate ()
                {
                    // The redraw callback is optional and may be null.
                    if (mRedrawStatusColumnAction == null)
                        return;

                    mRedrawStatusColumnAction();
                });
        }

        void Sort(ExpandedTreeNode node)
        {
            List<ExpandedTreeNode> childs = node.GetChildren();

            // A null children list marks a leaf. Otherwise every loaded descendant is visited
            // depth-first.
            if (childs == null)
                return;

            Sort(childs);

            foreach (ExpandedTreeNode child in childs)
                Sort(child);
        }

        void Sort(List<ExpandedTreeNode> list)
        {
            // Until Sort(key, bAscending) has been called there is no comparer, and children keep
            // the order in which they were added.
            if (mCurrentComparer == null)
                return;

            list.Sort(mCurrentComparer);

            if (mIsAscendingSortOrder)
                return;

            // Descending order is produced by sorting ascending and then reversing the list.
            list.Reverse();
        }

        bool IsCheckedin(ExpandedTreeNode node)
        {
            // Checked in here means controlled, not checked out, and not changed.
            if (node.ControlledNode == null)
                return false;

            if (ExpandedTreeNode.IsCheckedout(node))
                return false;

            return !node.IsChanged;
        }

        string GetFullPath(string relativePath)
        {
            // An empty relative path denotes the root, so the client path is returned unchanged.
            if (string.IsNullOrEmpty(relativePath))
                return mWkInfo.ClientPath;

            return WorkspacePath.ConcatWorkspacePath(mWkInfo.ClientPath, relativePath);
        }

        public WorkspaceInfo WkInfo
        {
            get { return mWkInfo; }
        }

        FsReader mFsReader = new FsReader();

        ExpandedTreeNode mRootNode;
        WorkspaceInfo mWkInfo;
        LockStatusCache mLockStatusCache;

        char mDirectorySeparator;
        IComparer<ExpandedTreeNode> mCurrentComparer;
        bool mIsAscendingSortOrder;

        readonly Action mRedrawStatusColumnAction;

        /// <summary>
        /// Selections at or above this size skip the per-node flags in GetSelectedGroupInfo.
        /// </summary>
        const int MAX_ITEMS_TO_CALCULATE_MENU = 1000;
    }
}
