/*
 * Implements IPlasticConfigAPI by delegating to static helpers: saving the default workspace,
 * updating GUI settings through the PlasticGuiConfig singleton, creating and reading sync views,
 * and reading the client configuration's default server.
 */
using System.Collections.Generic;
using System.IO;

using Codice.Client.Common;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.Sync;

namespace PlasticGui
{
    public class PlasticConfigAPI : IPlasticConfigAPI
    {
        public void SaveDefaultWorkspace(string wkPath)
        {
            Codice.Client.Common.ClientConfigData.SaveDefaultWorkspace(wkPath);
        }

        public void SaveDefaultWorkspaceRoot(string wkPath)
        {
            // Stores the parent directory of the workspace, not the workspace itself. Save then
            // writes it out unless the singleton has no config file.
            PlasticGuiConfig.Get().Configuration.DefaultWorkspaceRoot = WorkspacePath.GetParentDirectory(wkPath, Path.DirectorySeparatorChar);
            PlasticGuiConfig.Get().Save();
        }

        public void SaveLastOpenedWorkspace(string wkPath)
        {
            PlasticGuiConfig.Get().Configuration.CurrentWorkspace = wkPath;
            PlasticGuiConfig.Get().Save();
        }

        public void CreateSyncView(string syncViewName, RepositorySpec source, RepositorySpec target)
        {
            SyncViewActions.CreateaSyncView(syncViewName, source, target);
        }

        public List<SyncView> ReadSyncViews()
        {
            return SyncViewDataStore.ReadSyncViews();
        }

        public string GetClientConfServer()
        {
            return ClientConfig.Get().GetDefaultServer();
        }
    }
}
