// Stand-in for ConfigurationTreesMerger of the client core (Codice.Client.GameUI.Explorer): the Gluon configuration
// tree is the branch head's tree, each item marked loaded when the workspace has it, plus the loaded items the head
// no longer has.
using System.Collections.Generic;

using Codice.Client.Common.GameUI;

namespace Codice.Client.GameUI.Explorer
{
    public static class ConfigurationTreesMerger
    {
        public static ConfigurationTreeNode CombineTrees(ConfigurationTreeNode local, ConfigurationTreeNode head)
        {
            head.IsLoaded = local != null;
            head.Status = GetStatus(local, head);

            Dictionary<string, ConfigurationTreeNode> localChildren = new Dictionary<string, ConfigurationTreeNode>();
            if (local != null && local.HasChildren)
                foreach (ConfigurationTreeNode child in local.Children)
                    localChildren[child.Name] = child;

            if (head.HasChildren)
            {
                foreach (ConfigurationTreeNode child in head.Children)
                {
                    ConfigurationTreeNode localChild;
                    localChildren.TryGetValue(child.Name, out localChild);
                    CombineTrees(localChild, child);
                    localChildren.Remove(child.Name);
                }
            }

            foreach (ConfigurationTreeNode localChild in localChildren.Values)
            {
                SetDeletedOnServer(localChild);
                head.AddChild(localChild);
            }

            return head;
        }

        static ConfigurationTreeNodeStatus GetStatus(ConfigurationTreeNode local, ConfigurationTreeNode head)
        {
            if (local == null)
                return ConfigurationTreeNodeStatus.NotLoaded;

            if (local.RevInfo != null && head.RevInfo != null && local.RevInfo.Id != head.RevInfo.Id)
                return ConfigurationTreeNodeStatus.OutOfDate;

            return ConfigurationTreeNodeStatus.Loaded;
        }

        static void SetDeletedOnServer(ConfigurationTreeNode node)
        {
            node.Status = ConfigurationTreeNodeStatus.DeletedOnServer;

            if (!node.HasChildren)
                return;

            foreach (ConfigurationTreeNode child in node.Children)
                SetDeletedOnServer(child);
        }
    }
}
