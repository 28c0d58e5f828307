/*
 * A leaf sync-tree row that holds a load state and, for errors, the exception. It has no parent
 * and no children. Its fields are public and mutable, so one instance can be updated in place.
 */
using System;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class Status : IPlasticTreeNode
    {
        public StatusType Type;
        public Exception Error;

        public Status(StatusType type)
        {
            Type = type;
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return 0;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return null;
        }

        System.Collections.Generic.IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            return null;
        }
    }
}
