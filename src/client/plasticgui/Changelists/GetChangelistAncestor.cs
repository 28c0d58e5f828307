/*
 * Walks up from the given tree node through GetParent until it reaches a ChangelistNode, returning
 * the start node itself if it is one, or null after passing the root.
 */
namespace PlasticGui.WorkspaceWindow.PendingChanges.Changelists
{
    public static class GetChangelistAncestor
    {
        public static ChangelistNode ForNode(IPlasticTreeNode pendingChangeInfo)
        {
            IPlasticTreeNode node = pendingChangeInfo;

            while (node != null)
            {
                if (node is ChangelistNode)
                    return (ChangelistNode)node;

                node = node.GetParent();
            }

            return null;
        }
    }
}
