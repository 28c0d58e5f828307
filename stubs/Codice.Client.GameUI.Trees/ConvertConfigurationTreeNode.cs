// Stand-in for ConvertConfigurationTreeNode of the client core (Codice.Client.GameUI.Trees): the loaded revisions of a
// Gluon configuration tree by server path.
using System.Collections.Generic;

using Codice.Client.Common.GameUI;
using Codice.CM.Common;
using Codice.CM.Common.Tree;

namespace Codice.Client.GameUI.Trees
{
    public static class ConvertConfigurationTreeNode
    {
        public static TreeNode ToTreeNode(ConfigurationTreeNode root)
        {
            TreeNode result = new TreeNode();
            result.RevisionsByPath = new Dictionary<string, RevisionInfo>();
            Add(result.RevisionsByPath, "/", root);
            return result;
        }

        static void Add(Dictionary<string, RevisionInfo> revisions, string path, ConfigurationTreeNode node)
        {
            if (node.RevInfo != null)
                revisions[path] = node.RevInfo;

            if (node.Children == null)
                return;

            foreach (ConfigurationTreeNode child in node.Children)
                Add(revisions, path == "/" ? "/" + child.Name : path + "/" + child.Name, child);
        }
    }
}
