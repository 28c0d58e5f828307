// Stand-in for WorkspaceTreeNode of the client core (Codice.Client.Commands.WkTree), which is not part of this project.
using Codice.CM.Common;

namespace Codice.Client.Commands.WkTree
{
    public class WorkspaceTreeNode
    {
        public RevisionInfo RevInfo;

        public LocalInfo LocalInfo;

        public bool HasChildren;
        public RepositorySpec RepSpec;
        public int ItemFsProtection;
        public string Name;
        public System.Collections.Generic.List<WorkspaceTreeNode> Children;
        public WorkspaceTreeNode Parent;
        public int ChildrenCount;
    }
}
