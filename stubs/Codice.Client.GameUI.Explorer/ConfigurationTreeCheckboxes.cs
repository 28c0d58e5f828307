// Stand-in for ConfigurationTreeCheckboxes of the client core (Codice.Client.GameUI.Explorer): the check marks of a
// configuration tree carried over to a reloaded one, item by item.
using System.Collections.Generic;

using Codice.Client.Common.GameUI;

namespace Codice.Client.GameUI.Explorer
{
    public static class ConfigurationTreeCheckboxes
    {
        public static List<ConfigurationTreeNode> Copy(ConfigurationTreeNode source, ConfigurationTreeNode destination)
        {
            List<ConfigurationTreeNode> result = new List<ConfigurationTreeNode>();
            if (source != null)
                Copy(source, destination, result);
            return result;
        }

        static void Copy(ConfigurationTreeNode source, ConfigurationTreeNode destination, List<ConfigurationTreeNode> result)
        {
            destination.IsChecked = source.IsChecked;
            result.Add(destination);

            if (!source.HasChildren || !destination.HasChildren)
                return;

            foreach (ConfigurationTreeNode child in destination.Children)
            {
                ConfigurationTreeNode sourceChild = source.Children.Find(node => node.Name == child.Name);
                if (sourceChild != null)
                    Copy(sourceChild, child, result);
            }
        }
    }
}
