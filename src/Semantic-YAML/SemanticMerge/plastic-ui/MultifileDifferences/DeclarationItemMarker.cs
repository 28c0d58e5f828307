/*
 * Tags declarations with the item they belong to. The item descriptor is stored in a declaration's
 * FileIdentifier together with a file name. The TreeNode overload applies the same tag to a node
 * and, recursively, to every descendant, so any declaration in a file's tree can later be traced
 * back to its item.
 */
using Codice.Tree;

namespace Codice.CM.SemanticMerge.MultiFile
{
    static class DeclarationItemMarker
    {
        internal static string GetItemDescriptor(Declaration declaration)
        {
            return declaration.FileIdentifier;
        }

        internal static void SetItemDescriptor(Declaration declaration, string itemDescriptor, string fileName)
        {
            declaration.FileName = fileName;
            declaration.FileIdentifier = itemDescriptor;
        }

        internal static void SetItemDescriptor(TreeNode tree, string itemDescriptor, string fileName)
        {
            SetItemDescriptor(tree.Declaration, itemDescriptor, fileName);

            if (!tree.HasChildren)
                return;

            foreach (TreeNode child in tree.Children)
            {
                SetItemDescriptor(child, itemDescriptor, fileName);
            }
        }
    }
}
