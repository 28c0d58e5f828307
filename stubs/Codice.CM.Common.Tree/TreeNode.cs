// Stand-in for TreeNode of the client core (Codice.CM.Common.Tree): an item of a changeset's tree with its revision.
using System.Collections.Generic;

namespace Codice.CM.Common.Tree
{
    public class TreeNode
    {
        public TreeNode()
        {
        }

        public TreeNode(string name, RevisionInfo revInfo)
        {
            Name = name;
            RevInfo = revInfo;
        }

        public bool IsDirectory()
        {
            return RevInfo.Type == EnumRevisionType.Directory;
        }

        public bool IsSymlink()
        {
            return RevInfo.Type == EnumRevisionType.enLink;
        }

        public bool HasChildren
        {
            get { return Children.Count > 0; }
        }

        public readonly string Name;
        public readonly RevisionInfo RevInfo;
        public readonly List<TreeNode> Children = new List<TreeNode>();

        public Dictionary<string, RevisionInfo> RevisionsByPath = new Dictionary<string, RevisionInfo>();
    }
}
