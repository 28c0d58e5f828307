// Stand-in for ConfigurationUpdate of the client core (Codice.Client.GameUI.Update): applies a Gluon configuration to
// the workspace: checked items not loaded are written from their revisions and loaded, loaded items unchecked are
// removed from disk and unloaded (a directory stays on disk while it holds other files).
using System.IO;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Explorer;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.GameUI.Update
{
    public class ConfigurationUpdate
    {
        public ConfigurationUpdate(WorkspaceInfo wkInfo, IUpdateDownloader updateDownloader, UpdateProgress progress)
        {
            mWkInfo = wkInfo;
            mUpdateDownloader = updateDownloader;
        }

        public ConfigurationUpdatedItems Run(ConfigurationTreeNode root)
        {
            ConfigurationUpdatedItems result = new ConfigurationUpdatedItems();
            RepositorySpec repSpec = WorkspaceStore.GetRepositorySpec(mWkInfo);

            if (root.HasChildren)
                foreach (ConfigurationTreeNode child in root.Children)
                    Apply(child, "/" + child.Name, repSpec, result);

            mUpdateDownloader.DownloadPending();
            return result;
        }

        void Apply(ConfigurationTreeNode node, string serverPath, RepositorySpec repSpec, ConfigurationUpdatedItems result)
        {
            string localPath = WorkspaceContent.GetLocalPath(mWkInfo, serverPath);

            if (node.IsChecked && !node.IsLoaded && node.RevInfo != null)
            {
                Directory.CreateDirectory(node.IsDirectory ? localPath : Path.GetDirectoryName(localPath));

                if (node.IsDirectory)
                    WorkspaceContent.SetPartialRevision(mWkInfo, serverPath, node.RevInfo);
                else
                    mUpdateDownloader.DownloadFile(repSpec, node.RevInfo, localPath, 0, true);

                result.LoadedItems.Add(localPath);
            }

            if (node.HasChildren)
                foreach (ConfigurationTreeNode child in node.Children)
                    Apply(child, WorkspaceConfigurator.GetChildPath(serverPath, child.Name), repSpec, result);

            if (node.IsChecked || !node.IsLoaded)
                return;

            if (!node.IsDirectory)
                File.Delete(localPath);
            else if (Directory.Exists(localPath) && !Directory.EnumerateFileSystemEntries(localPath).Any())
                Directory.Delete(localPath);

            WorkspaceContent.SetPartialRevision(mWkInfo, serverPath, null);
            result.UnloadedItems.Add(localPath);
        }

        readonly WorkspaceInfo mWkInfo;
        readonly IUpdateDownloader mUpdateDownloader;
    }
}
