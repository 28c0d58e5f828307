// Stand-in for UpdateFullyCheckedAfterConfiguration of the client core (Codice.Client.GameUI.Explorer): after a
// configuration is applied, the directories checked whole are kept, so that their new items load by default.
using System.Collections.Generic;

using Codice.Client.Common.GameUI;
using Codice.CM.Common;
using Codice.CM.Common.Partial;
using Codice.CM.WorkspaceServer.DataStore.Configuration;

namespace Codice.Client.GameUI.Explorer
{
    public static class UpdateFullyCheckedAfterConfiguration
    {
        public static void Update(WorkspaceInfo wkInfo, ConfigurationTreeNode root,
            List<ConfigurationTreeNode> notLoadedNodesCheckedByDefault)
        {
            List<FullyCheckedDirectory> result = new List<FullyCheckedDirectory>();
            IsFullyChecked(root, "/", result);
            FullyCheckedDirectoriesStorage.Save(wkInfo, result);
        }

        static bool IsFullyChecked(ConfigurationTreeNode node, string path, List<FullyCheckedDirectory> result)
        {
            if (!node.IsDirectory)
                return node.IsChecked;

            bool bFullyChecked = node.IsChecked;
            if (node.HasChildren)
                foreach (ConfigurationTreeNode child in node.Children)
                    bFullyChecked &= IsFullyChecked(child, WorkspaceConfigurator.GetChildPath(path, child.Name), result);

            if (bFullyChecked)
            {
                FullyCheckedDirectory directory = new FullyCheckedDirectory();
                directory.Path = path;
                result.Add(directory);
            }

            return bFullyChecked;
        }
    }
}
