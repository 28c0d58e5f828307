// Stand-in for XlinkTreeNode of the client core (Codice.CM.Common.Tree): a tree node that links another repository.
namespace Codice.CM.Common.Tree
{
    public class XlinkTreeNode : TreeNode
    {
        public XlinkTreeNode(string name, RevisionInfo revInfo, Xlink xlink)
            : base(name, revInfo)
        {
            mXlink = xlink;
        }

        public static bool IsXlinkNode(TreeNode node)
        {
            return node is XlinkTreeNode;
        }

        public static Xlink GetXlink(TreeNode node)
        {
            return ((XlinkTreeNode)node).mXlink;
        }

        readonly Xlink mXlink;
    }
}
