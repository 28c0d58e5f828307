/*
 * Loads the workspace explorer tree and feeds it to the view behind IExplorerTree. It also serves
 * child lookups, status, sizes and workspace updates. Refresh starts a background status-and-size
 * calculation, then loads the configuration tree on a waiter thread. When the tree arrives, the
 * root is filled with whatever status and sizes exist at that moment, and the calculator's
 * callback later pushes its finished results into the view. The private-item flags are plain
 * fields read at refresh time, so each setter changes a flag and then refreshes.
 */
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using Codice.Client.Common.Threading;
using Codice.Client.Common.Connection;
using Codice.LogWrapper;
using Codice.CM.Common;
using Codice.CM.Common.Mount;
using Codice.CM.Common.Update.Partial;
using Codice.Client.GameUI.Trees;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common.Partial;
using Codice.Client.GameUI.Explorer;
using PlasticGui.Help;
using PlasticGui.WorkspaceWindow;
using PlasticGui;
using PlasticGui.WorkspaceWindow.Items;

using IHelpPanel = PlasticGui.Help.ShowHelp.IHelpPanel;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class ExplorerTreeModel : UpdateExplorerOperation.IModelOperations
    {
        /// <summary>
        /// Implemented by the tree view. SaveSettings runs before each reload, FillRoot receives
        /// every newly loaded root, and UpdateTreeStatusAndSizes receives each finished background
        /// calculation.
        /// </summary>
        public interface IExplorerTree
        {
            void SaveSettings();
            void FillRoot(ConfigurationTreeNode root,
                WkExplorerCalculatedFields wkExplorerCalculatedFields);

            void UpdateTreeStatusAndSizes(StatusLoader statusLoader, 
                CalculatedSizes calculatedSizes);
        }

        /// <summary>
        /// Read straight from the calculated-fields updater, so this reflects its most recent
        /// completed run.
        /// </summary>
        public StatusLoader StatusLoader { get { return mCalculatedFieldsUpdater.StatusLoader; } }
        /// <summary>
        /// True from the start of Refresh until the tree-load callback ends. It does not cover the
        /// background status calculation.
        /// </summary>
        public bool IsRefreshing { get { return mbIsRefreshing; } }
        public CalculatedSizes CalculatedSizes { get { return mCalculatedFieldsUpdater.CalculatedSizes; } }

        /// <summary>
        /// Private-item visibility and private-size exclusion start from these arguments. They
        /// change only through HidePrivateItems, ShowPrivateItems and RecalculateSizes.
        /// </summary>
        public ExplorerTreeModel(
            RepositorySpec repSpec,
            WorkspaceInfo wkInfo,
            IProgressControls progressControls,
            IExplorerTree explorerTree,
            IToolLauncher xMergeLauncher,
            bool bArePrivateItemsHidden,
            bool bArePrivateSizesExcluded)
        {
            mRepSpec = repSpec;
            mWkInfo = wkInfo;
            mProgressControls = progressControls;
            mExplorerTree = explorerTree;
            mbExcludePrivateSizes = bArePrivateSizesExcluded;
            mbArePrivateItemsHidden = bArePrivateItemsHidden;
            mUpdater = new OutOfDateUpdater(wkInfo, xMergeLauncher);
            mTreeFsReader = new TreeExplorerFsReader(mWkInfo);
            mCalculatedFieldsUpdater = new CalculatedFieldsUpdater(wkInfo);
        }

        public void Refresh(bool isModal, GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp, IHelpPanel helpPanel)
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.Loading));

            // The view saves its settings before its tree is replaced.
            mExplorerTree.SaveSettings();

            mbIsRefreshing = true;
            // Each refresh takes a fresh filesystem reader, and starting this calculation cancels
            // any earlier one still running. Its callback may arrive before or after the tree load
            // finishes.
            mCalculatedFieldsUpdater.UpdateStatusAndSize(
                mbExcludePrivateSizes, mbArePrivateItemsHidden, mTreeFsReader.RefreshFsReader(),
                /*updateTree*/ delegate(StatusLoader status, CalculatedSizes sizes)
                {
                    mExplorerTree.UpdateTreeStatusAndSizes(status, sizes);
                });

            ConfigurationTreeNode root = null;

            // RefreshModel and the setters below always use the non-modal waiter; only direct
            // callers can ask for a modal one.
            IThreadWaiter waiter = isModal ? ThreadWaiter.GetModalWaiter() : ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Reloads the workspace filters on the worker thread before the configuration
                    // tree is fetched.
                    PlasticGui.WorkspaceWindow.FilterManager.Get().Reload(mWkInfo);
                    root = PlasticGui.Plastic.API.GetConfigurationTree(mWkInfo);
                },
                /*afterOperationDelegate*/ delegate
                {
                    // On failure, progress is hidden and the refreshing flag is cleared before any
                    // return. An exception that ConnectionChecker classifies as an invalid client
                    // version is not displayed here.
                    if (waiter.Exception != null)
                    {
                        mProgressControls.HideProgress();
                        mbIsRefreshing = false;

                        if (ConnectionChecker.IsInValidClientVersion(waiter.Exception))
                            return;

                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    try
                    {
                        // BuildCalculatedFields takes a snapshot of the current status and sizes.
                        // Sizes stay null until a first calculation finishes, and
                        // UpdateTreeStatusAndSizes supplies the newer values later.
                        mExplorerTree.FillRoot(root, BuildCalculatedFields());
                        // Passes false as the last argument, whereas ShowHelp passes true.
                        PlasticGui.Help.ShowHelp.ForGluonWorkspaceExplorer(guiHelpEvents, guiHelp, mWkInfo, helpPanel, false);
                    }
                    catch (System.Exception ex)
                    {
                        if (ConnectionChecker.IsInValidClientVersion(ex))
                            return;

                        ExceptionsHandler.DisplayException(ex);
                    }
                    finally
                    {
                        // Runs on every path through the try, including the early return for an
                        // invalid client version.
                        mProgressControls.HideProgress();
                        mbIsRefreshing = false;
                    }
                });
        }

        public void ShowHelp(
            GuiHelpEvents guiHelpEvents, GuiHelp guiHelp, IHelpPanel helpPanel)
        {
            PlasticGui.Help.ShowHelp.ForGluonWorkspaceExplorer(
                guiHelpEvents, guiHelp, mWkInfo, helpPanel, true);
        }

        void UpdateExplorerOperation.IModelOperations.RefreshModel(GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp, IHelpPanel helpPanel)
        {
            Refresh(false, guiHelpEvents, guiHelp, helpPanel);
        }

        /// <summary>
        /// Uses the current private-items setting and the reader from the most recent refresh.
        /// </summary>
        public List<ConfigurationTreeNode> GetChildren(MountPoint mount, string fullPath)
        {
            return PlasticGui.Plastic.API.GetConfigurationTreeNodeChildren(
                mWkInfo, mount, fullPath, mbArePrivateItemsHidden, mTreeFsReader.GetFsReader());
        }

        /// <summary>
        /// Runs the out-of-date update synchronously on the calling thread and returns report text
        /// built against the workspace client path.
        /// </summary>
        string UpdateExplorerOperation.IModelOperations.Update()
        {
            List<OutOfDateItemsByMount> result = mUpdater.Execute();

            return UpdateReportBuilder
                .BuildUpdateWorkspaceReport(result, mWkInfo.ClientPath);
        }

        UpdateProgress UpdateExplorerOperation.IModelOperations.GetUpdateProgress()
        {
            return mUpdater.Progress;
        }

        /// <summary>
        /// The mount is resolved from the workspace root, not from fullPath. Returns null when
        /// there are no children or no child matches childName under PathHelper.IsSameName.
        /// </summary>
        public ConfigurationTreeNode GetChild(string fullPath, string childName)
        {
            MountPoint mount = WorkspaceTreeLoader.GetMountPointFromPath(mWkInfo, mWkInfo.ClientPath);

            List<ConfigurationTreeNode> children = GetChildren(mount, fullPath);

            if (children == null || children.Count == 0)
                return null;

            foreach (ConfigurationTreeNode child in children)
            {
                if (PathHelper.IsSameName(child.Name, childName))
                    return child;
            }

            return null;
        }

        public WkExplorerCalculatedFields BuildCalculatedFields()
        {
            return WkExplorerCalculatedFields.BuildForExplorerMode(
                mCalculatedFieldsUpdater.StatusLoader,
                mCalculatedFieldsUpdater.CalculatedSizes);
        }

        /// <summary>
        /// Setting the flag alone changes nothing visible. The following refresh reloads the tree
        /// and recalculates status with it.
        /// </summary>
        public void HidePrivateItems(GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp, IHelpPanel helpPanel)
        {
            mbArePrivateItemsHidden = true;
            Refresh(false, guiHelpEvents, guiHelp, helpPanel);
        }

        public void ShowPrivateItems(GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp, IHelpPanel helpPanel)
        {
            mbArePrivateItemsHidden = false;
            Refresh(false, guiHelpEvents, guiHelp, helpPanel);
        }

        /// <summary>
        /// Changing size exclusion triggers a full refresh, so the tree is reloaded along with the
        /// sizes.
        /// </summary>
        public void RecalculateSizes(bool bExcludePrivate, GuiHelpEvents guiHelpEvents,
            GuiHelp guiHelp, IHelpPanel helpPanel)
        {
            mbExcludePrivateSizes = bExcludePrivate;
            Refresh(false, guiHelpEvents, guiHelp, helpPanel);
        }

        bool mbExcludePrivateSizes;
        bool mbArePrivateItemsHidden;
        bool mbIsRefreshing;

        readonly OutOfDateUpdater mUpdater;
        readonly IExplorerTree mExplorerTree;
        readonly IProgressControls mProgressControls;
        readonly RepositorySpec mRepSpec;
        readonly WorkspaceInfo mWkInfo;
        readonly TreeExplorerFsReader mTreeFsReader;
        readonly CalculatedFieldsUpdater mCalculatedFieldsUpdater;
    }
}
