// Stand-in for XlinkWorkspaceTreeNode of the client core (Codice.Client.Commands.WkTree): a workspace tree node that
// is an xlink of the loaded tree.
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
