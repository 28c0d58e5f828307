/*
 * A leaf node in the sync tree that wraps one pending branch and a flag for an outgoing/incoming
 * conflict. It reports no children, and it gets its server by asking its parent category.
 */
using Codice.CM.Common.Replication;

namespace PlasticGui.WorkspaceWindow.Sync.Details
{
    public class PendingBranchInfo : IPlasticTreeNode
    {
        public PendingBranch PendingBranch { get { return mPendingBranch; } }
        public bool HasOutgoingIncomingConflict { get { return mHasOutgoingIncomingConflict; } }

        public PendingBranchInfo(
            IPlasticTreeNode parent,
            PendingBranch pendingBranch,
            bool hasOutgoingIncomingConflict)
        {
            mParent = parent;
            mPendingBranch = pendingBranch;
            mHasOutgoingIncomingConflict = hasOutgoingIncomingConflict;
        }

        public string GetServer()
        {
            // The cast requires the parent to be a PendingBranchCategory; any other parent type
            // throws InvalidCastException.
            return ((PendingBranchCategory)mParent).GetServer();
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            return 0;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParent;
        }

        System.Collections.Generic.IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            // Returns null rather than an empty sequence, in line with the zero count above.
            return null;
        }

        readonly IPlasticTreeNode mParent;
        readonly bool mHasOutgoingIncomingConflict;
        readonly PendingBranch mPendingBranch;
    }
}
