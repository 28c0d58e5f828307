// Stand-in for WorkspaceNodeOperations of the client core (Codice.Client.Common.WkTree): paths of workspace tree nodes.
using Codice.Client.Commands.WkTree;

namespace Codice.Client.Common.WkTree
{
    public static class WorkspaceNodeOperations
    {
        // The server path of a node: the names from the workspace root (whose name is empty) down to it.
        public static string GetCmPath(WorkspaceTreeNode node)
        {
            if (node.Parent == null)
                return "/";

            string parentPath = GetCmPath(node.Parent);
            return parentPath == "/" ? "/" + node.Name : parentPath + "/" + node.Name;
        }
    }
}
