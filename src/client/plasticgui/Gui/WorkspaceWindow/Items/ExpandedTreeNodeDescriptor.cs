/*
 * Builds the item preview descriptor for a tree node. A file present on disk is described by its
 * path and a disk hash: SHA-256 in FIPS mode, MD5 otherwise, and an empty hash for directories.
 * Otherwise a controlled node is described by its revision, and anything else returns null.
 */
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;

using ImagesGui.ItemPreview.Descriptors;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class ExpandedTreeNodeDescriptor
    {
        public static PreviewDescriptor FromTreeNode(ExpandedTreeNode treeNode)
        {
            if (ExpandedTreeNode.IsOnDisk(treeNode))
                return FromDisk(treeNode, ExpandedTreeNode.IsDirectory(treeNode));

            if (treeNode.ControlledNode != null)
                return FromRevisionInfo(
                    treeNode.ControlledNode,
                    ExpandedTreeNode.IsDirectory(treeNode));

            return null;
        }

        static PreviewDescriptor FromDisk(
            ExpandedTreeNode node,
            bool isDirectory)
        {
            // Combines the client path and the relative path with System.IO.Path rather than the
            // workspace path helper.
            string filePath = System.IO.Path.Combine(node.WkInfo.ClientPath, node.RelativePath);
            var hashInfo = isDirectory ? 
                Codice.CM.Common.HashInfo.Empty : 
                DiskHash.GetDiskHash(filePath, ClientConfig.IsFIPSCompliant() ? 
                    Codice.Utils.HashAlgorithmType.Sha256 : Codice.Utils.HashAlgorithmType.Md5);

            return new PreviewDescriptor(filePath, hashInfo, isDirectory);
        }

        static PreviewDescriptor FromRevisionInfo(
            WorkspaceTreeNode treeNode,
            bool isDirectory)
        {
            if (treeNode.RevInfo == null)
                return null;

            // Revisions with an empty hash get no preview at all.
            if (treeNode.RevInfo.Hash.IsEmpty)
                return null;

            return new RevisionInfoPreviewDescriptor(
                treeNode.Name,
                treeNode.RevInfo.RepId,
                treeNode.RevInfo.Id,
                treeNode.RevInfo.Size,
                treeNode.RepSpec,
                TmpFileName.GenerateTmpFileName(treeNode.Name),
                treeNode.RevInfo.Hash,
                isDirectory);
        }
    }
}
