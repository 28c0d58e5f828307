/*
 * Represents one row of the workspace explorer tree. Each row pairs an optional repository entry
 * (ControlledNode) with an optional disk entry (PrivateNode), and a row without a ControlledNode
 * is a private item. Children are loaded in two steps: AddControlledChildren adds the workspace
 * tree entries, then AddFSNodes merges the disk listing into them by name. Column text, icons,
 * status strings and sort comparisons are all derived from the two entries. Five flags (deleted,
 * changed, ignored, cloaked, hidden-changed) are computed from filters and disk checks on first
 * read and then cached on the node.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.CM.Common;
using Codice.CM.Common.Tree;
using Codice.Client.BaseCommands;
using Codice.Client.Commands.WkTree;
using Codice.Client.Commands.Xlinks;
using Codice.Client.Common;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Items
{
    /// <summary>
    /// Column text and sort keys prefer repository data when ControlledNode is set and fall back to
    /// the disk entry otherwise.
    /// </summary>
    public class ExpandedTreeNode : IPlasticTreeNode
    {
        /// <summary>
        /// Cached after the first read and never reset. Computing it can also replace PrivateNode
        /// with FsNode.Missing when the file has vanished from disk.
        /// </summary>
        public bool IsDeleted
        {
            get
            {
                if (!mIsDeletedCalculated)
                {
                    mIsDeleted = CalculateIsDeleted(WkInfo, this);
                    mIsDeletedCalculated = true;
                }
                return mIsDeleted;
            }
        }

        /// <summary>
        /// Computed once per node. Later edits on disk are not seen until new nodes are built.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                if (!mIsChangedCalculated)
                {
                    mIsChanged = CalculateIsChanged(WkInfo, this);
                    mIsChangedCalculated = true;
                }

                return mIsChanged;
            }
        }

        public bool IsIgnored
        {
            get
            {
                if (!mIsIgnoredCalculated)
                {
                    mIsIgnored = CalculateIsIgnored(WkInfo, this);
                    mIsIgnoredCalculated = true;
                }

                return mIsIgnored;
            }
        }

        public bool IsCloaked
        {
            get
            {
                if (!mIsCloakedCalculated)
                {
                    mIsCloaked = CalculateIsCloaked(WkInfo, this);
                    mIsCloakedCalculated = true;
                }

                return mIsCloaked;
            }
        }

        public bool IsHiddenChanged
        {
            get
            {
                if (!mIsHiddenChangedCalculated)
                {
                    mIsHiddenChanged = CalculateIsHiddenChanged(WkInfo, this);
                    mIsHiddenChangedCalculated = true;
                }

                return mIsHiddenChanged;
            }
        }

        /// <summary>
        /// Matches columnIdentifier against the localized column headers, so callers must pass the
        /// displayed header text. Any other value yields an empty string.
        /// </summary>
        public static string GetColumnText(
            WorkspaceInfo wkInfo,
            ExpandedTreeNode node,
            LockStatusCache lockStatusCache,
            string columnIdentifier)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn))
            {
                string nodeName = GetName(node);

                // The root node has an empty name, so the workspace client path is shown in its
                // place.
                if (string.IsNullOrEmpty(nodeName))
                    return wkInfo.ClientPath;

                return nodeName;
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.StatusColumn))
            {
                return GetStatus(wkInfo, node, lockStatusCache);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.SizeColumn))
            {
                return GetSizeString(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.TypeColumn))
            {
                return GetNodeType(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.BranchColumn))
            {
                return ExpandedTree.GetBranchName(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ChangesetColumn))
            {
                return GetChangesetColumnText(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.CreatedByColumn))
            {
                return GetOwner(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.DateModifiedColumn))
            {
                return GetTimeStampString(node);
            }

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.RepositoryColumn))
            {
                return GetRepository(node);
            }

            return string.Empty;
        }

        /// <summary>
        /// The revision type decides when the node is controlled; otherwise the disk flag decides.
        /// A symlink of either kind also counts as a directory when its target is an existing
        /// directory, which costs a disk check.
        /// </summary>
        public static bool IsDirectory(ExpandedTreeNode node)
        {
            return (node.ControlledNode != null ?
                node.ControlledNode.RevInfo.Type == EnumRevisionType.enDirectory :
                node.PrivateNode.IsDir) || (IsSymlink(node) &&
                    DirectoryExistsResolvingSymlinks(node));
        }

        static bool DirectoryExistsResolvingSymlinks(ExpandedTreeNode node)
        {
            // Below a symlinked ancestor, the joined path is first translated through
            // Platform.GetSymLinkPath before the existence check.
            if (IsNodeInsideSymlink(node))
                return Directory.Exists(Platform.GetSymLinkPath(node.GetFullPath()));

            return Directory.Exists(node.GetFullPath());
        }

        public static bool IsRootNode(ExpandedTreeNode node)
        {
            // CreateRootNode is the only place that builds a node with an empty relative path.
            // FindSymlinkChildDepth relies on this test to stop climbing.
            return node.RelativePath == string.Empty;
        }

        public static bool IsSymlink(ExpandedTreeNode node)
        {
            return node.ControlledNode != null ?
                node.ControlledNode.RevInfo.Type == EnumRevisionType.enLink :
                node.PrivateNode.IsSymlink;
        }

        /// <summary>
        /// Returns null for private nodes.
        /// </summary>
        public static RepositorySpec GetRepositorySpec(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return null;

            return node.ControlledNode.RepSpec;
        }

        public static IconType GetIconType(
            WorkspaceInfo wkInfo,
            LockStatusCache lockStatusCache,
            ExpandedTreeNode node)
        {
            IconType iconType;

            // A locked or retained icon overrides every other icon, even for directories.
            if (TryGetLockStatusIcon(node, lockStatusCache, out iconType))
                return iconType;

            return IsDirectory(node) ?
                GetDirectoryIconType(wkInfo, node) :
                IsSymlink(node) ?
                    GetSymlinkIconType(wkInfo, node) :
                    GetFileIconType(wkInfo, node);
        }

        internal static ExpandedTreeNode CreateRootNode(
            WorkspaceTreeNode root, FsNode fsNode, WorkspaceInfo wkInfo)
        {
            // Built through the controlled constructor, which sets PrivateNode to Missing, and
            // then given the disk entry. It has no parent.
            return new ExpandedTreeNode(string.Empty, root, null, wkInfo) {
                PrivateNode = fsNode
            };
        }

        /// <summary>
        /// Files and links always count as expanded. A directory counts as expanded once its child
        /// list exists, even an empty one; ClearChildren makes it unexpanded again.
        /// </summary>
        public bool Expanded()
        {
            if (ControlledNode != null)
            {
                if (ControlledNode.RevInfo.Type != EnumRevisionType.enDirectory)
                    return true;

                return mChildren != null;
            }

            if (!PrivateNode.IsDir)
                return true;

            return mChildren != null;
        }

        public string GetFullPath()
        {
            // The root's empty relative path maps to the client path itself.
            if (string.IsNullOrEmpty(RelativePath))
                return WkInfo.ClientPath;

            return WorkspacePath.ConcatWorkspacePath(
                WkInfo.ClientPath, RelativePath);
        }

        /// <summary>
        /// Reports 0 for an unloaded node, unlike the IPlasticTreeNode version below.
        /// </summary>
        public int GetChildrenCount()
        {
            if (mChildren != null)
                return mChildren.Count;

            return 0;
        }

        /// <summary>
        /// An index out of range gives null, but the child list must already exist.
        /// </summary>
        internal ExpandedTreeNode GetChild(int index)
        {
            if (index >= mChildren.Count || index < 0)
                return null;

            return mChildren[index];
        }

        internal ExpandedTreeNode GetChild(string name)
        {
            if (mChildren == null || mChildren.Count == 0)
                return null;

            // Linear scan that returns the first child whose name PathHelper.IsSameName accepts.
            foreach (ExpandedTreeNode child in mChildren)
            {
                string childName = GetName(child);

                if (PathHelper.IsSameName(childName, name))
                    return child;
            }

            return null;
        }

        /// <summary>
        /// Appends to any existing list and never clears it, so calling this twice without
        /// ClearChildren duplicates the children. childrenCount only sizes the new list.
        /// </summary>
        internal void AddControlledChildren(
            IEnumerable<WorkspaceTreeNode> children,
            int childrenCount,
            char directorySeparator,
            WorkspaceInfo wkInfo)
        {
            if (mChildren == null)
                mChildren = new List<ExpandedTreeNode>(childrenCount);

            foreach (WorkspaceTreeNode childNode in children)
            {
                mChildren.Add(new ExpandedTreeNode(
                    GetRelativePath(childNode.Name, directorySeparator),
                    childNode, this, wkInfo));
            }
        }

        internal void ClearChildren()
        {
            mChildren = null;
        }

        /// <summary>
        /// Merges a disk listing into the loaded children. Every existing child is expected to have
        /// a ControlledNode, so this runs after AddControlledChildren. For example, with controlled
        /// a.txt and b.txt and disk entries a.txt and c.txt: a.txt gets its disk entry, c.txt is
        /// appended as a private node, and b.txt keeps Missing, so it later reads as deleted.
        /// </summary>
        internal void AddFSNodes(
            IReadOnlyList<FsNode> children,
            char directorySeparator,
            WorkspaceInfo wkInfo)
        {
            // The list is created even when children is null, so the directory still counts as
            // expanded.
            if (mChildren == null)
                mChildren = new List<ExpandedTreeNode>();

            if (children == null)
                return;

            List<ExpandedTreeNode> newNodesList = new List<ExpandedTreeNode>();

            // Names are matched with the platform path comparer. If two controlled names collide
            // under it, the later child wins.
            Dictionary<string, ExpandedTreeNode> childrenByName =
                new Dictionary<string, ExpandedTreeNode>(PathHelper.GetPathComparer());

            foreach (ExpandedTreeNode child in mChildren)
            {
                childrenByName[child.ControlledNode.Name] = child;
            }

            foreach (FsNode childNode in children)
            {
                ExpandedTreeNode currentNode;

                if (!childrenByName.TryGetValue(childNode.Name, out currentNode))
                {
                    newNodesList.Add(new ExpandedTreeNode(
                        GetRelativePath(childNode.Name, directorySeparator),
                        childNode, this, wkInfo));
                    continue;
                }

                currentNode.PrivateNode = childNode;
            }

            // New private nodes go after all controlled children, in disk-listing order.
            mChildren.AddRange(newNodesList);
        }

        /// <summary>
        /// Orders directories before non-directories, then controlled before private, then by name
        /// through the comparer. For example, a private folder sorts before a controlled file, and
        /// a controlled file sorts before a private file.
        /// </summary>
        internal int CompareItem(IComparer comparer, ExpandedTreeNode y)
        {
            if (IsDirectory(this) && !IsDirectory(y))
            {
                return -1;
            }

            if (!IsDirectory(this) && IsDirectory(y))
            {
                return 1;
            }

            if (ControlledNode != null && y.ControlledNode == null)
            {
                return -1;
            }

            if (ControlledNode == null && y.ControlledNode != null)
            {
                return 1;
            }

            return comparer.Compare(GetName(this), GetName(y));
        }

        internal int CompareStatus(WorkspaceInfo wkInfo, IComparer comparer, ExpandedTreeNode y, LockStatusCache lockStatusCache)
        {
            return comparer.Compare(
                GetStatus(wkInfo, this, lockStatusCache),
                GetStatus(wkInfo, y, lockStatusCache));
        }

        internal int CompareSize(IComparer comparer, ExpandedTreeNode y)
        {
            return comparer.Compare(GetSize(this), GetSize(y));
        }

        internal int CompareNodeType(IComparer comparer, ExpandedTreeNode y)
        {
            return comparer.Compare(
                GetNodeType(this),
                GetNodeType(y));
        }

        internal int CompareBranchName(IComparer comparer, ExpandedTreeNode y)
        {
            return comparer.Compare(
                ExpandedTree.GetBranchName(this),
                ExpandedTree.GetBranchName(y));
        }

        internal int CompareChangeset(IComparer comparer, ExpandedTreeNode y)
        {
            return comparer.Compare(GetChangeset(this), GetChangeset(y));
        }

        internal int CompareOwner(IComparer comparer, ExpandedTreeNode y)
        {
            return comparer.Compare(GetOwner(this), GetOwner(y));
        }

        /// <summary>
        /// Compares chronologically without a comparer. GetTimeStampUtc takes the revision time for
        /// controlled nodes and the disk time for private nodes.
        /// </summary>
        internal int CompareTimeStampUtc(ExpandedTreeNode y)
        {
            return GetTimeStampUtc(this).CompareTo(
                GetTimeStampUtc(y));
        }

        internal int CompareRepository(IComparer comparer, ExpandedTreeNode y)
        {
            return comparer.Compare(
                 GetRepository(this),
                 GetRepository(y));
        }

        /// <summary>
        /// Returns the live list rather than a copy, or null if the children are not loaded.
        /// </summary>
        public List<ExpandedTreeNode> GetChildren()
        {
            return mChildren;
        }

        public static bool IsOnDisk(ExpandedTreeNode node)
        {
            // FsNode.Missing is the sentinel for "no disk entry". The controlled constructor sets
            // it, and CalculateIsDeleted can set it later.
            return !node.PrivateNode.Equals(FsNode.Missing);
        }

        internal static bool IsText(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            return node.ControlledNode.RevInfo.Type == EnumRevisionType.Text;
        }

        internal static bool IsBin(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            return node.ControlledNode.RevInfo.Type == EnumRevisionType.Binary;
        }

        internal static bool IsCheckedout(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            return IsCheckedout(node.ControlledNode);
        }

        internal static bool IsAdded(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            RevisionInfo revInfo = node.ControlledNode.RevInfo;

            if (revInfo == null)
                return false;

            // A revision counts as added only when both its Id and ParentId are -1.
            return revInfo.Id == -1 && revInfo.ParentId == -1;
        }

        public static string GetName(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return node.PrivateNode.Name;

            return node.ControlledNode.Name;
        }

        public static string GetStatus(
            WorkspaceInfo wkInfo, ExpandedTreeNode node, LockStatusCache lockStatusCache)
        {
            if (node.ControlledNode == null)
            {
                return GetPrivateStatus(wkInfo, node);
            }

            return GetControlledStatus(wkInfo, node, lockStatusCache);
        }

        public static bool IsInWorkspace(ExpandedTreeNode node)
        {
            string fullpath = node.GetFullPath();

            // True when Platform places the full path inside the client path, or when no ancestor
            // of the node is a symlink.
            return  Platform.PathIsContainedOnExcludingItself(fullpath, node.WkInfo.ClientPath) ||
                    !(FindSymlinkChildDepth(node, 0) > 0);
        }

        public static bool IsNodeInsideSymlink(ExpandedTreeNode node)
        {
            // True only for nodes strictly below a symlink. The symlink itself yields 0 and does
            // not count.
            return FindSymlinkChildDepth(node, 0) > 0;
        }

        /// <summary>
        /// Builds the path from the wkInfo argument rather than the node's WkInfo. Symlinks and
        /// anything below them are translated to their resolved location, so filters and disk
        /// checks act on the real target.
        /// </summary>
        static string GetFullPathAndResolveSymlinks(
            WorkspaceInfo wkInfo, ExpandedTreeNode node)
        {
            string nodeFullPath = WorkspacePath.ConcatWorkspacePath(
                wkInfo.ClientPath, node.RelativePath);

            if (IsSymlink(node) || IsNodeInsideSymlink(node))
                nodeFullPath = Platform.GetSymLinkPath(nodeFullPath);

            return nodeFullPath;
        }

        /// <summary>
        /// Returns -1 when no symlink lies on the path from the root to the node. Otherwise it
        /// returns how many levels the node sits below the topmost such symlink. Tracing root, a,
        /// link (a symlink), link/x, link/x/y gives -1, -1, 0, 1 and 2. It recurses through mParent
        /// until IsRootNode is reached.
        /// </summary>
        static int FindSymlinkChildDepth(ExpandedTreeNode node, int depth)
        {
            if (IsRootNode(node))
                return -1;

            int parentLinkDepth = FindSymlinkChildDepth(node.mParent, depth + 1);

            if (parentLinkDepth >= 0 || IsSymlink(node))
                return parentLinkDepth + 1;

            return parentLinkDepth;
        }

        static string GetSizeString(ExpandedTreeNode node)
        {
            if (IsDirectory(node))
                return string.Empty;

            long size = GetSize(node);

            // Zero is shown blank, as is any directory.
            if (size == 0)
                return string.Empty;

            return BaseServices.GetFileSizeStr(size);
        }

        /// <summary>
        /// The order of checks matters. Ignored is tested first, but only private nodes can be
        /// ignored. Private directories stop at Directory. Deleted outranks checked out.
        /// </summary>
        static IconType GetDirectoryIconType(
            WorkspaceInfo wkInfo, ExpandedTreeNode node)
        {
            if (node.IsIgnored)
                return IconType.IgnoredDirectory;

            if (node.ControlledNode == null)
                return IconType.Directory;

            if (node.IsDeleted)
                return IconType.DeletedDirectory;

            if (IsCheckedout(node.ControlledNode))
                return IconType.CheckedOutDirectory;

            return IconType.ControlledDirectory;
        }

        /// <summary>
        /// Same precedence as directories, with one extra step: an unchanged-looking controlled
        /// file can still show ChangedFile when its disk content differs.
        /// </summary>
        static IconType GetFileIconType(
            WorkspaceInfo wkInfo, ExpandedTreeNode node)
        {
            if (node.IsIgnored)
                return IconType.IgnoredFile;

            if (node.ControlledNode == null)
                return IconType.File;

            if (node.IsDeleted)
                return IconType.DeletedFile;

            if (IsCheckedout(node.ControlledNode))
                return IconType.CheckedOutFile;

            if (node.IsChanged)
                return IconType.ChangedFile;

            return IconType.ControlledFile;
        }

        static IconType GetSymlinkIconType(
            WorkspaceInfo wkInfo, ExpandedTreeNode node)
        {
            // The symlink is resolved so that links pointing at directories get directory icons.
            string fullPath = GetFullPathAndResolveSymlinks(wkInfo, node);

            if (Directory.Exists(fullPath))
                return GetDirectoryIconType(wkInfo, node);

            return GetFileIconType(wkInfo, node);
        }

        /// <summary>
        /// Controlled node. It has no disk entry until AddFSNodes or CreateRootNode supplies one.
        /// </summary>
        private ExpandedTreeNode(
            string relativePath,
            WorkspaceTreeNode node,
            ExpandedTreeNode parent,
            WorkspaceInfo wkInfo)
        {
            RelativePath = relativePath;
            WkInfo = wkInfo;
            ControlledNode = node;

            PrivateNode = FsNode.Missing;

            mParent = parent;
        }

        /// <summary>
        /// Private node. ControlledNode stays null, which every helper treats as "not in the
        /// repository".
        /// </summary>
        private ExpandedTreeNode(
            string relativePath,
            FsNode node,
            ExpandedTreeNode parent,
            WorkspaceInfo wkInfo)
        {
            RelativePath = relativePath;
            PrivateNode = node;
            mParent = parent;
            WkInfo = wkInfo;
        }

        /// <summary>
        /// An unloaded directory reports one child and an unloaded non-directory reports none. Once
        /// the list is loaded, the real count is returned, which may be 0.
        /// </summary>
        int IPlasticTreeNode.GetChildrenCount()
        {
            if (mChildren == null)
                return IsDirectory(this) ? 1 : 0;

            return mChildren.Count;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            // Null means the children are not loaded, which is distinct from an empty sequence.
            if (mChildren == null)
                return null;

            return mChildren.Cast<IPlasticTreeNode>();
        }

        static string GetPrivateStatus(
            WorkspaceInfo wkInfo, ExpandedTreeNode node)
        {
            string privateStatus = PlasticLocalization.GetString(PlasticLocalization.Name.Private);

            if (!node.IsIgnored)
                return privateStatus;

            // The format adds spaces around the already-padded separator, giving "Private  |
            // Ignored" with two spaces on each side of the bar.
            return string.Format("{0} {1} {2}",
                privateStatus,
                STATUS_SEPARATOR,
                PlasticLocalization.GetString(PlasticLocalization.Name.Ignored));
        }

        static string GetControlledStatus(
            WorkspaceInfo wkInfo, ExpandedTreeNode node, LockStatusCache lockStatusCache)
        {
            // Falls back to the localized "Controlled" text when the node is neither checked out,
            // locked, retained, deleted, changed, nor a directory containing changes.
            string status = GetControlledStatusDescription(wkInfo, node, lockStatusCache) ??
                PlasticLocalization.GetString(PlasticLocalization.Name.Controlled);

            // Suffixes are appended in a fixed order: cloaked, unresolved xlink, then hidden
            // changed. A cloaked, checked-out file would read "Checked out  |  Cloaked".
            if (node.IsCloaked)
            {
                status = string.Format("{0} {1} {2}",
                    status,
                    STATUS_SEPARATOR,
                    PlasticLocalization.GetString(PlasticLocalization.Name.Cloaked));
            }

            if (IsUnsolvedXLink(node))
            {
                status = string.Format("{0} {1} {2}",
                    status,
                    STATUS_SEPARATOR,
                    PlasticLocalization.GetString(PlasticLocalization.Name.UnresolvedXlink));
            }

            if (!node.IsHiddenChanged)
                return status;

            return string.Format("{0} {1} {2}",
                status,
                STATUS_SEPARATOR,
                PlasticLocalization.GetString(PlasticLocalization.Name.HiddenChanged));
        }

        static bool IsUnsolvedXLink(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            if (!XlinkWorkspaceTreeNode.IsXlinkWkNode(node.ControlledNode))
                return false;

            // Only nodes that are xlinks reach this check; everything else returns false earlier.
            return ClientXlink.IsUnresolvedClientXlink(
                (Xlink)XlinkWorkspaceTreeNode.GetXlink(node.ControlledNode));
        }

        static long GetSize(ExpandedTreeNode node)
        {
            if (IsDirectory(node))
                return 0;

            // The disk size takes precedence over the revision size whenever the file is present.
            // A private node that is missing from disk yields 0.
            if (IsOnDisk(node))
                return node.PrivateNode.Size;

            if (node.ControlledNode != null)
                return node.ControlledNode.RevInfo.Size;

            return 0;
        }

        static bool TryGetLockStatusIcon(
            ExpandedTreeNode node,
            LockStatusCache lockStatusCache,
            out IconType iconType)
        {
            // The out value must be assigned; ChangedFile here carries no meaning when false is
            // returned.
            iconType = IconType.ChangedFile;

            if (node.ControlledNode == null)
                return false;

            // Looks up the lock by the unresolved workspace path, not the symlink-resolved one.
            LockStatus lockStatus = lockStatusCache.GetLockStatus(
                node.ControlledNode, node.GetFullPath());

            if (lockStatus == null)
                return false;

            // Locked takes precedence over retained.
            if (lockStatus.IsLocked)
            {
                iconType = IconType.Locked;
                return true;
            }

            if (lockStatus.IsRetained)
            {
                iconType = IconType.Retained;
                return true;
            }

            return false;
        }

        static string GetControlledStatusDescription(
            WorkspaceInfo wkInfo, ExpandedTreeNode node, LockStatusCache lockStatusCache)
        {
            string checkedoutOrLockStatus =
                GetCheckedOutOrLockStatus(node, lockStatusCache);

            string deletedOrChangedStatus =
                GetDeletedOrChangedStatus(wkInfo, node);

            // When both parts exist they are joined, for example "Checked out  |  Changed on
            // disk". When neither exists, null is returned so the caller can use its fallback.
            if (checkedoutOrLockStatus != null && deletedOrChangedStatus != null)
                return string.Format("{0} {1} {2}",
                    checkedoutOrLockStatus, STATUS_SEPARATOR, deletedOrChangedStatus);

            if (checkedoutOrLockStatus != null)
                return checkedoutOrLockStatus;

            if (deletedOrChangedStatus != null)
                return deletedOrChangedStatus;

            return null;
        }

        static string GetDeletedOrChangedStatus(
            WorkspaceInfo wkInfo, ExpandedTreeNode node)
        {
            // Precedence is deleted, then changed on disk, then "contains changes". The last is
            // asked of Plastic.API only for directories, using the resolved path.
            if (node.IsDeleted)
                return PlasticLocalization.GetString(PlasticLocalization.Name.Deleted);

            if (node.IsChanged)
                return PlasticLocalization.GetString(PlasticLocalization.Name.ChangedOnDisk);

            if (IsDirectory(node) && Plastic.API.IsOnChangedTree(
                wkInfo, GetFullPathAndResolveSymlinks(wkInfo, node)))
                return PlasticLocalization.GetString(PlasticLocalization.Name.ContainsChanges);

            return null;
        }

        /// <summary>
        /// Called only for controlled nodes, so ControlledNode is non-null here. Checked out
        /// outranks any lock.
        /// </summary>
        static string GetCheckedOutOrLockStatus(
            ExpandedTreeNode node, LockStatusCache lockStatusCache)
        {
            if (IsCheckedout(node.ControlledNode))
                return PlasticLocalization.GetString(PlasticLocalization.Name.CheckedOut);

            LockStatus lockStatus = lockStatusCache.GetLockStatus(
                node.ControlledNode, node.GetFullPath());

            if (lockStatus == null)
                return null;

            // The lock owner's name is passed as a format argument to the localized Locked or
            // Retained text.
            return PlasticLocalization.GetString(lockStatus.IsLocked ?
                PlasticLocalization.Name.Locked : PlasticLocalization.Name.Retained,
                lockStatus.LockOwnerName);
        }

        static bool IsCheckedout(WorkspaceTreeNode node)
        {
            return node.RevInfo.CheckedOut;
        }

        /// <summary>
        /// Only controlled files that are not checked out and are present on disk are compared.
        /// Everything else counts as unchanged.
        /// </summary>
        static bool CalculateIsChanged(
            WorkspaceInfo wkInfo,
            ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            if (IsCheckedout(node.ControlledNode) ||
                IsDirectory(node.ControlledNode) ||
                !IsOnDisk(node))
                return false;

            if (node.ControlledNode.RevInfo == null)
                return false;

            string fullpath = GetFullPathAndResolveSymlinks(wkInfo, node);

            // Compares the stored local info of the entry against the file at the resolved path.
            return ChangedFileChecker.IsChanged(
                node.ControlledNode.LocalInfo,
                fullpath,
                wkInfo.IsDynamic,
                checkIfEquivalent: false);
        }

        /// <summary>
        /// Only private nodes can be ignored; controlled nodes return false before the global
        /// filter is consulted.
        /// </summary>
        static bool CalculateIsIgnored(
            WorkspaceInfo wkInfo,
            ExpandedTreeNode node)
        {
            if (node.ControlledNode != null)
                return false;

            IgnoredFilesFilter ignoreFilter = FilterManager.Get().GetIgnoredFilter();

            string fullpath = GetFullPathAndResolveSymlinks(wkInfo, node);

            return ignoreFilter.IsIgnored(fullpath);
        }

        /// <summary>
        /// Only controlled nodes can be cloaked; the check uses the global cloaked filter on the
        /// resolved path.
        /// </summary>
        static bool CalculateIsCloaked(
            WorkspaceInfo wkInfo,
            ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            CloakedFilesFilter filter = FilterManager.Get().GetCloakedFilter();

            string fullpath = GetFullPathAndResolveSymlinks(wkInfo, node);

            return filter.IsCloaked(fullpath);
        }

        /// <summary>
        /// Like the cloaked check, but uses the hidden-changes filter.
        /// </summary>
        static bool CalculateIsHiddenChanged(
            WorkspaceInfo wkInfo,
            ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return false;

            HiddenChangesFilesFilter filter = FilterManager.Get().GetHiddenChangesFilter();

            string fullpath = GetFullPathAndResolveSymlinks(wkInfo, node);

            return filter.IsHiddenChanged(fullpath);
        }

        /// <summary>
        /// A node with no disk entry is deleted at once. A node that has one is checked against the
        /// disk again. If it is gone, PrivateNode is cleared, so IsOnDisk, GetSize and later checks
        /// treat it as absent.
        /// </summary>
        static bool CalculateIsDeleted(
            WorkspaceInfo wkInfo,
            ExpandedTreeNode node)
        {
            if (!IsOnDisk(node))
                return true;

            if (!IsLocallyDeleted(wkInfo, node))
                return false;

            node.PrivateNode = FsNode.Missing;
            return true;
        }

        /// <summary>
        /// The existence test depends on the kind: Directory.Exists for directories, a symlink
        /// probe for links, and File.Exists otherwise.
        /// </summary>
        static bool IsLocallyDeleted(WorkspaceInfo wkInfo, ExpandedTreeNode node)
        {
            string nodeFullPath = GetFullPathAndResolveSymlinks(wkInfo, node);

            if (IsDirectory(node))
                return !Directory.Exists(nodeFullPath);

            if (IsSymlink(node))
                return !BaseServices.Symlink.IsSymlinkOnDisk(nodeFullPath);

            return !File.Exists(nodeFullPath);
        }

        static bool IsDirectory(WorkspaceTreeNode node)
        {
            return node.RevInfo.Type == EnumRevisionType.enDirectory;
        }

        /// <summary>
        /// Private nodes have no type text. Xlinks get their own description; other nodes get a
        /// localized name for their revision type.
        /// </summary>
        static string GetNodeType(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return String.Empty;

            if (XlinkWorkspaceTreeNode.IsXlinkWkNode(node.ControlledNode))
                return GetXLinkTypeString(node.ControlledNode);

            return PlasticLocalization.GetString(GetTypeString(node.ControlledNode.RevInfo.Type));
        }

        static string GetXLinkTypeString(WorkspaceTreeNode node)
        {
            return Plastic.API.GetXlinkTypeString(
                XlinkWorkspaceTreeNode.GetXlink(node));
        }

        /// <summary>
        /// Any revision type not listed maps to Unknown.
        /// </summary>
        static PlasticLocalization.Name GetTypeString(EnumRevisionType type)
        {
            switch (type)
            {
                case EnumRevisionType.Binary:
                    return PlasticLocalization.Name.BinaryFile;
                case EnumRevisionType.enDirectory:
                    return PlasticLocalization.Name.Directory;
                case EnumRevisionType.enLink:
                    return PlasticLocalization.Name.LinkFile;
                case EnumRevisionType.Text:
                    return PlasticLocalization.Name.TextFile;
                default:
                    return PlasticLocalization.Name.Unknown;
            }
        }

        static string GetChangeset(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return String.Empty;

            return node.ControlledNode.RevInfo.ChangesetToString();
        }

        static string GetOwner(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return String.Empty;

            // Resolves the revision owner to a user name through the server of the node's
            // repository.
            return Plastic.API.GetUserName(node.ControlledNode.RepSpec.Server,
                node.ControlledNode.RevInfo.Owner);
        }

        static DateTime GetTimeStampUtc(ExpandedTreeNode node)
        {
            // Private nodes use the disk modification time. Controlled nodes use the revision time
            // even when a newer file exists on disk.
            if (node.ControlledNode == null)
                return node.PrivateNode.LastModifiedUtc;

            return node.ControlledNode.RevInfo.UtcTimeStamp;
        }

        static string GetRepository(ExpandedTreeNode node)
        {
            if (node.ControlledNode == null)
                return string.Empty;

            return node.ControlledNode.RepSpec.ToDisplayString();
        }

        /// <summary>
        /// Changeset text of exactly "CO" is shown blank in the column, but CompareChangeset still
        /// sorts on the raw text.
        /// </summary>
        static string GetChangesetColumnText(ExpandedTreeNode node)
        {
            var changeset = GetChangeset(node);

            return changeset == "CO" ?
                string.Empty : changeset;
        }

        static string GetTimeStampString(ExpandedTreeNode node)
        {
            DateTime timestampUtc = GetTimeStampUtc(node);

            // DateTime.MinValue is shown as blank.
            if (timestampUtc.Equals(DateTime.MinValue))
                return string.Empty;

            // The doubled braces escape to literal braces. A configured format of "yyyy-MM-dd"
            // produces the composite format "{0:yyyy-MM-dd}", which is then applied to the time
            // converted to local time.
            string dateTimeFormat = string.Format("{{0:{0}}}",
                ClientConfig.Get().GetClientConfigData().FindOutputDateFormat);

            return string.Format(dateTimeFormat, timestampUtc.ToLocalTime());
        }

        /// <summary>
        /// Children of the root use the bare name. Deeper children join this node's relative path
        /// and the name with the given separator, so "src" and "a.cs" with '/' become "src/a.cs".
        /// </summary>
        string GetRelativePath(string name, char directorySeparator)
        {
            if (string.IsNullOrEmpty(RelativePath))
                return name;

            return WorkspacePath.ConcatWorkspacePath(
                RelativePath, name, directorySeparator);
        }

#pragma warning disable 0414 //never used warning
        public enum IconType
        {
            ChangedFile,
            CheckedOutDirectory,
            CheckedOutFile,
            ControlledDirectory,
            ControlledFile,
            DeletedDirectory,
            DeletedFile,
            Directory,
            File,
            IgnoredDirectory,
            IgnoredFile,
            Locked,
            Retained
        };

        /// <summary>
        /// An empty value marks the root. GetFullPath, IsRootNode and child path building all
        /// depend on it.
        /// </summary>
        public string RelativePath;
        public WorkspaceInfo WkInfo;
        /// <summary>
        /// Null for private items. Nearly every helper branches on this.
        /// </summary>
        public WorkspaceTreeNode ControlledNode;
        public Codice.Client.Common.VfsCommunication.VfsFileState VfsFileState;
        public object Tag;

#pragma warning restore 0414
        /// <summary>
        /// Used inside "{0} {1} {2}" formats, so the bar ends up with two spaces on each side.
        /// </summary>
        const string STATUS_SEPARATOR = " | ";

        /// <summary>
        /// Defaults to the Missing sentinel. It is replaced by AddFSNodes or CreateRootNode and
        /// reset by CalculateIsDeleted.
        /// </summary>
        FsNode PrivateNode = FsNode.Missing;
        /// <summary>
        /// Cached flag values, meaningful only once the matching Calculated flag below is true.
        /// </summary>
        bool mIsIgnored = false;
        bool mIsCloaked = false;
        bool mIsHiddenChanged = false;
        bool mIsChanged = false;
        bool mIsDeleted = false;

        /// <summary>
        /// Set true the first time each flag is read and never cleared.
        /// </summary>
        bool mIsIgnoredCalculated = false;
        bool mIsCloakedCalculated = false;
        bool mIsHiddenChangedCalculated = false;
        bool mIsChangedCalculated = false;
        bool mIsDeletedCalculated = false;

        /// <summary>
        /// Null means not loaded. An empty list means loaded with no children.
        /// </summary>
        List<ExpandedTreeNode> mChildren;
        /// <summary>
        /// Null only for the root node. Symlink depth lookups climb through it.
        /// </summary>
        readonly ExpandedTreeNode mParent;
    }
}
