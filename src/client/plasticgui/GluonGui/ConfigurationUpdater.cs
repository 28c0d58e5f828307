/*
 * Applies a configuration tree to the workspace. SetConfigurationResult stores the tree with a
 * fresh UpdateProgress. Execute then builds a workspace downloader sharing that progress and runs
 * ConfigurationUpdate over the stored tree, so SetConfigurationResult must come first.
 */
using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.GameUI.Update;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration
{
    class ConfigurationUpdater
    {
        internal UpdateProgress Progress
        {
            get { return mProgress; }
        }

        internal ConfigurationUpdater(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
        }

        internal void SetConfigurationResult(ConfigurationTreeNode configurationTree)
        {
            mConfigurationTree = configurationTree;
            // A new progress object on each run means Progress readers see only the current run.
            mProgress = new UpdateProgress();
        }

        internal ConfigurationUpdatedItems Execute()
        {
            IUpdateDownloader updateDownloader = BuildUpdateDownloader.ForWorkspace(
                mWkInfo,
                CmConnection.Get().GetWorkspaceTreeHandler(),
                mProgress);

            ConfigurationUpdate configurationUpdate = new ConfigurationUpdate(
                mWkInfo,
                updateDownloader,
                mProgress);

            return configurationUpdate.Run(mConfigurationTree);
        }

        ConfigurationTreeNode mConfigurationTree;

        WorkspaceInfo mWkInfo;
        UpdateProgress mProgress;
    }
}
