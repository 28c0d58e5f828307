// Stand-in for ConfigurationTreeNodeMountItemEqualityComparer of the client core (Codice.Client.Common.GameUI): the same
// item in two loads of a Gluon tree (the stand-in's workspaces have one mount): a controlled item by its item id, a
// private one by its path.
using System.Collections.Generic;
using System.IO;

namespace Codice.Client.Common.GameUI
{
    public class ConfigurationTreeNodeMountItemEqualityComparer : IEqualityComparer<ConfigurationTreeNode>
    {
        public bool Equals(ConfigurationTreeNode x, ConfigurationTreeNode y)
        {
            return GetKey(x) == GetKey(y);
        }

        public int GetHashCode(ConfigurationTreeNode node)
        {
            return GetKey(node).GetHashCode();
        }

        static string GetKey(ConfigurationTreeNode node)
        {
            PrivateConfigurationTreeNode privateNode = node as PrivateConfigurationTreeNode;

            if (privateNode != null)
                return Path.Combine(privateNode.ParentPath, privateNode.Name);

            return node.RevInfo.ItemId.ToString();
        }
    }
}
