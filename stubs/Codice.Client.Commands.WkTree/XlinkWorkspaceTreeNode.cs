// Stand-in for XlinkWorkspaceTreeNode of the client core (Codice.Client.Commands.WkTree): a workspace tree node that
// is an xlink (the stand-in server's trees have none, so no node of this kind is made).
using Codice.CM.Common.Tree;

namespace Codice.Client.Commands.WkTree
{
    public class XlinkWorkspaceTreeNode : WorkspaceTreeNode
    {
        public Xlink Xlink;

        public static bool IsXlinkWkNode(WorkspaceTreeNode node)
        {
            return node is XlinkWorkspaceTreeNode;
        }

        public static Xlink GetXlink(WorkspaceTreeNode node)
        {
            return ((XlinkWorkspaceTreeNode)node).Xlink;
        }
    }
}
