/*
 * Shows dependency results as a two-level tree through the tree interfaces. Build makes one root
 * node per ChangeDependencies entry and one child per dependency, with that root as the child's
 * parent; the children's own child lists stay empty. A node key chains its change's path, old path
 * and numeric change type with its parent's key, so the same change under two roots gets two
 * distinct keys, which ExpandedNodesCache uses.
 */
using System.Collections.Generic;
using System.Collections;

using Codice.Client.BaseCommands;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class DependencyNode : IPlasticTreeNode, IPlasticTreeNodeKey
    {
        public ChangeInfo ChangeInfo { get { return mChangeInfo; } }

        internal DependencyNode(ChangeInfo changeInfo, DependencyNode parentNode)
        {
            mChangeInfo = changeInfo;
            mParentNode = parentNode;
        }

        internal void SetChildren(List<DependencyNode> children)
        {
            mChildren = children;
        }

        int IPlasticTreeNode.GetChildrenCount()
        {
            // mChildren starts as an empty list, so a node without SetChildren reports zero
            // children.
            return mChildren.Count;
        }

        IPlasticTreeNode IPlasticTreeNode.GetParent()
        {
            return mParentNode;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTreeNode.GetChildren()
        {
            // Copies into a new list typed as the interface; the node's own list is not handed
            // out.
            List<IPlasticTreeNode> children = new List<IPlasticTreeNode>();
            foreach (IPlasticTreeNode node in mChildren)
                children.Add(node);

            return children;
        }

        public string GetKey()
        {
            // Example: a root with Path "a" and OldPath "x" gets "a|x|N:", where N is its change
            // type as a number, and its child "b" with OldPath "y" and type M gets "b|y|M:a|x|N:".
            string parentKey = mParentNode == null ?
                string.Empty : mParentNode.GetKey();

            return GetChangeKey(mChangeInfo) + ":" + parentKey;
        }

        static string GetChangeKey(ChangeInfo change)
        {
            return change.Path + "|" + change.OldPath + "|" + ((int) change.ChangeTypes).ToString();
        }

        List<DependencyNode> mChildren = new List<DependencyNode>();

        readonly ChangeInfo mChangeInfo;
        readonly DependencyNode mParentNode;
    }

    public class DependencyTree : IPlasticTree
    {
        int IPlasticTree.GetNodesCount()
        {
            return mNodes.Count;
        }

        IEnumerable<IPlasticTreeNode> IPlasticTree.GetNodes()
        {
            return mNodes;
        }

        /// <summary>
        /// Left empty, so filtering never hides nodes of this tree.
        /// </summary>
        void IPlasticTree.Filter(Filter filter, List<string> columnNames)
        {
        }

        /// <summary>
        /// dependencies must not be null; the roots keep the order of the entries.
        /// </summary>
        public static DependencyTree Build(IList<ChangeDependencies> dependencies)
        {
            List<IPlasticTreeNode> depNodes = new List<IPlasticTreeNode>();

            foreach (ChangeDependencies changeDep in dependencies)
            {
                DependencyNode parentNode = new DependencyNode(changeDep.Change, null);
                parentNode.SetChildren(BuildChildren(changeDep.Dependencies, parentNode));
                depNodes.Add(parentNode);
            }

            return new DependencyTree(depNodes);
        }

        static List<DependencyNode> BuildChildren(
            IList<ChangeInfo> dependencies,
            DependencyNode parent)
        {
            List<DependencyNode> depNodes = new List<DependencyNode>();

            foreach (ChangeInfo dep in dependencies)
            {
                DependencyNode depNode = new DependencyNode(dep, parent);
                depNodes.Add(depNode);
            }

            return depNodes;
        }

        DependencyTree(List<IPlasticTreeNode> nodes)
        {
            mNodes = nodes;
        }

        List<IPlasticTreeNode> mNodes;
    }
}
