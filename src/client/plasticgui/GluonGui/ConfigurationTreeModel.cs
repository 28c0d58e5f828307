/*
 * Drives the workspace configuration view. Refresh loads the local and head configuration trees on
 * a worker thread and merges them. It then restores the previous check states and default checks,
 * hands the root to the IConfigurationTree view, and starts a second worker pass that computes
 * sizes. Toggle changes checks through the WorkspaceConfigurator that Refresh builds. Update
 * stores fully checked directories, runs ConfigurationUpdater over the root and returns a report.
 * Toggle and CalculateCheckedItemSizeAndCount dereference the configurator and root that Refresh
 * sets. Calculated sizes are written from a worker thread and read under a lock.
 */
using System;
using System.Collections.Generic;

using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;
using static GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.UpdateExplorerOperation;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search;

using PlasticGui;
using PlasticGui.Help;

using Codice.CM.Common;
using Codice.CM.Common.Partial;
using Codice.CM.WorkspaceServer.DataStore.Configuration;

using Codice.Client.BaseCommands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI.Explorer;
using Codice.Client.GameUI.Update;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration
{
    public class ConfigurationTreeModel : IModelOperations
    {
        /// <summary>
        /// Implemented by the view: SaveSettings is called before a reload, while FillRoot and
        /// UpdateTreeSizes are called from completion delegates after background work.
        /// </summary>
        public interface IConfigurationTree
        {
            void SaveSettings();

            void FillRoot(
                ConfigurationTreeNode root,
                WkExplorerCalculatedFields wkExplorerCalculatedFields);

            void UpdateTreeSizes(CalculatedSizes calculatedSizes);
        }

        public bool IsRefreshing
        {
            get { return mbIsRefreshing; }
        }

        public ISearchProvider SearchProvider
        {
            // A new searcher is built on every read over the current root, so it reflects the
            // latest completed refresh.
            get { return new ConfigurationTreeNodeSearcher(mWkInfo, mRoot); }
        }

        public ConfigurationTreeModel(
            WorkspaceInfo wkInfo,
            IProgressControls progressControls,
            IConfigurationTree configurationTree)
        {
            mWkInfo = wkInfo;
            mProgressControls = progressControls;
            mConfigurationTree = configurationTree;

            mUpdater = new ConfigurationUpdater(mWkInfo);
        }

        void IModelOperations.RefreshModel(GuiHelpEvents guiHelpEvents, GuiHelp guiHelp, ShowHelp.IHelpPanel helpPanel)
        {
            Refresh(guiHelp, helpPanel);
        }

        public void Refresh(GuiHelp guiHelp, ShowHelp.IHelpPanel helpPanel)
        {
            // On a reload, the current root is kept as the previous tree so that its check states
            // can be copied onto the new one. The first load skips this because the root is still
            // null.
            if (IsLoaded())
                SaveSettings();

            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Loading));

            // Cleared in both completion branches, error and success, so the flag stays set only
            // while work is pending.
            mbIsRefreshing = true;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    ConfigurationTreeNode localConfigurationTree =
                        PlasticGui.Plastic.API.GetLocalConfigurationTree(mWkInfo);

                    ConfigurationTreeNode repositoryConfigurationTree =
                        PlasticGui.Plastic.API.GetHeadConfigurationTree(mWkInfo);

                    // Without a head tree, the local tree alone becomes the root; otherwise the
                    // two are combined.
                    if (repositoryConfigurationTree == null)
                    {
                        mRoot = localConfigurationTree;
                    }
                    else
                    {
                        mRoot = ConfigurationTreesMerger.CombineTrees(
                            localConfigurationTree, repositoryConfigurationTree);
                    }

                    // When the full-update flag is on, the stored fully checked directories are
                    // ignored and an empty list is passed together with the force flag.
                    bool bForceToLoadEverything = FullUpdateFlagStorage.IsEnabled(mWkInfo);

                    List<FullyCheckedDirectory>fullyCheckedDirectories = bForceToLoadEverything ?
                        new List<FullyCheckedDirectory>(0) : FullyCheckedDirectoriesStorage.Load(mWkInfo);

                    mWorkspaceConfigurator = BuildWorkspaceConfigurator(mWkInfo, mRoot);
                    mNotLoadedNodesCheckedByDefault = mWorkspaceConfigurator.CheckDefaultLoadedContent(
                        bForceToLoadEverything, fullyCheckedDirectories);

                    // Carries check states from the tree saved by SaveSettings onto the new root,
                    // then lets the configurator recompute checks for the returned nodes.
                    List<ConfigurationTreeNode> configurationTreeNodes =
                        ConfigurationTreeCheckboxes.Copy(mOldConfigurationTree, mRoot);

                    mWorkspaceConfigurator.UpdateChecks(configurationTreeNodes);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    // On failure the view is not filled and the previous tree reference is kept,
                    // though mRoot may already hold a new tree.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        mbIsRefreshing = false;
                        return;
                    }

                    // FillRoot receives whatever sizes were stored last, possibly from an earlier
                    // refresh or null. Fresh sizes reach the view later through UpdateTreeSizes.
                    mConfigurationTree.FillRoot(mRoot,
                        WkExplorerCalculatedFields.BuildForConfigurationMode(GetCalculatedSizes()));

                    UpdateTreeSizes(mRoot);

                    PlasticGui.Help.ShowHelp.ForGluonWorkspaceConfiguration(guiHelp, mWkInfo, helpPanel, false);

                    mbIsRefreshing = false;

                    // Dropped once the new tree is shown, so later reloads copy checks from the
                    // current root only.
                    mOldConfigurationTree = null;
                });
        }

        /// <summary>
        /// Counts accumulate into the caller's values, so callers pass them zeroed to get a total
        /// for the whole tree.
        /// </summary>
        public void CalculateCheckedItemSizeAndCount(ref int fileCount, ref long totalSize)
        {
            CalculateCheckedItemSizeAndCountRecursive(mRoot, ref fileCount, ref totalSize);
        }

        /// <summary>
        /// Counts only files that are checked and not loaded. Directories are never counted, but
        /// each one is descended regardless of its own check. Example: a folder holding a checked,
        /// unloaded 10-byte file and a checked, loaded file adds 1 to fileCount and 10 to
        /// totalSize.
        /// </summary>
        private static void CalculateCheckedItemSizeAndCountRecursive(
            ConfigurationTreeNode node,
            ref int fileCount,
            ref long totalSize)
        {
            if (!node.HasChildren)
                return;

            foreach (ConfigurationTreeNode child in node.Children)
            {
                if (child.IsDirectory)
                {
                    CalculateCheckedItemSizeAndCountRecursive(child, ref fileCount, ref totalSize);
                    continue;
                }

                if (!child.IsChecked || child.IsLoaded)
                {
                    continue;
                }

                fileCount++;
                totalSize += child.GetSize();
            }
        }

        public void ShowHelp(GuiHelp guiHelp, ShowHelp.IHelpPanel helpPanel)
        {
            PlasticGui.Help.ShowHelp.ForGluonWorkspaceConfiguration(guiHelp, mWkInfo, helpPanel, true);
        }

        /// <summary>
        /// Order matters: fully checked directories are saved first, using the defaults recorded by
        /// the last refresh. SetConfigurationResult then resets progress before Execute runs the
        /// update.
        /// </summary>
        public string Update()
        {
            UpdateFullyCheckedAfterConfiguration.Update(
                mWkInfo, mRoot, mNotLoadedNodesCheckedByDefault);

            mUpdater.SetConfigurationResult(mRoot);
            ConfigurationUpdatedItems configurationUpdatedItems = mUpdater.Execute();

            return UpdateReportBuilder.BuildApplyConfigurationReport(
                configurationUpdatedItems);
        }

        /// <summary>
        /// Returns the progress object created by the last Update. Before any Update it is null.
        /// </summary>
        public UpdateProgress GetUpdateProgress()
        {
            return mUpdater.Progress;
        }

        public void Toggle(ConfigurationTreeNode configurationTreeNode)
        {
            mWorkspaceConfigurator.Toggle(configurationTreeNode);
        }

        /// <summary>
        /// Sizes are computed on a worker thread and stored under the lock, and the completion
        /// delegate then passes them to the view.
        /// </summary>
        private void UpdateTreeSizes(ConfigurationTreeNode rootNode)
        {
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    SetCalculatedSizes(
                        ConfigurationTreeSizeCalculator.CalculateSizeCacheForConfigureTree(rootNode));
                },
                delegate
                {
                    mConfigurationTree.UpdateTreeSizes(GetCalculatedSizes());
                });
        }

        private void SaveSettings()
        {
            mOldConfigurationTree = mRoot;
            mConfigurationTree.SaveSettings();
        }

        private WorkspaceConfigurator BuildWorkspaceConfigurator(
            WorkspaceInfo wkInfo, ConfigurationTreeNode configurationTree)
        {
            return new WorkspaceConfigurator(
                configurationTree, PlasticGui.Plastic.API.GetChangesTree(wkInfo));
        }

        private bool IsLoaded()
        {
            return mRoot != null;
        }

        /// <summary>
        /// The lock pairs with SetCalculatedSizes so that the worker's write and reads from other
        /// threads do not overlap.
        /// </summary>
        public CalculatedSizes GetCalculatedSizes()
        {
            lock(mSyncLock)
            {
                return mCalculatedSizes;
            }
        }

        private void SetCalculatedSizes(CalculatedSizes calculatedSizes)
        {
            lock(mSyncLock)
            {
                mCalculatedSizes = calculatedSizes;
            }
        }

        CalculatedSizes mCalculatedSizes;
        readonly object mSyncLock = new object();

        ConfigurationTreeNode mRoot;
        ConfigurationTreeNode mOldConfigurationTree;
        WorkspaceConfigurator mWorkspaceConfigurator;
        List<ConfigurationTreeNode> mNotLoadedNodesCheckedByDefault;
        bool mbIsRefreshing;

        readonly ConfigurationUpdater mUpdater;

        readonly IConfigurationTree mConfigurationTree;
        readonly IProgressControls mProgressControls;
        readonly WorkspaceInfo mWkInfo;
    }
}
