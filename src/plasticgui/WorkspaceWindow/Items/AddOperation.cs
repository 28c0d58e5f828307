/*
 * Adds workspace paths to version control on a background thread while progress is shown. It then
 * refreshes the pending, incoming and shelved changes updaters and the items view. The add options
 * request private parents and parent checkout, and both recursion and the private path search
 * follow bRecurse. After a successful add, the tree of added nodes is flattened into full paths,
 * which are handed to the dynamic pending changes view for checking. Optional collaborators may be
 * null and are skipped, and the end delegate runs last, only when every earlier step succeeded.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

using Codice.Client.Commands;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Utils;
using Codice.Client.BaseCommands;
using Codice.CM.Client.Gui;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow.BrowseRepository;

namespace PlasticGui.WorkspaceWindow.Items
{
    public class AddOperation
    {
        public interface IShowDynamicPendingChangesView
        {
            void CheckChanges(List<string> changesToCheck);
        }

        public static void Run(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IProgressControls progressControls,
            IItemsRefreshableView itemsView,
            IShowDynamicPendingChangesView showDynamicPendingChangesView,
            List<string> pathsToAdd,
            bool bRecurse,
            PendingChangesUpdater pendingChangesUpdater,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater,
            Action endOperationDelegate)
        {
            // With nothing to add, no background work or progress is shown; only the items view
            // and pending changes are refreshed.
            if (pathsToAdd == null || pathsToAdd.Count == 0)
            {
                itemsView.RefreshAndSelect();

                if (pendingChangesUpdater != null)
                    pendingChangesUpdater.Update(DateTime.Now);

                return;
            }

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.AddProgress));

            AddOptions options = new AddOptions();
            options.AddPrivateParents = true;
            options.CheckoutParent = true;
            options.NeedCheckPlatformPath = false;
            options.Recurse = bRecurse;
            options.SearchForPrivatePaths = bRecurse;
            options.HandleMetaFiles = PlasticGuiConfig.Get().Configuration.HandleMetaFiles;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            string errorMessage = string.Empty;
            WkAddResult result = null;
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                    {
                        IList checkouts;
                        result = Plastic.API.Add(
                            wkInfo, pathsToAdd.ToArray(), options, out checkouts);

                        // The message is captured here and checked after the operation. There, a
                        // non-empty message is thrown as an exception, and the refresh steps that
                        // follow it do not run.
                        errorMessage = result.AfterTriggerMessage;
                    },
                /*afterOperationDelegate*/ delegate
                    {
                        progressControls.HideProgress();

                        // A failure in the worker is shown to the user and processing stops here,
                        // so no view or updater is refreshed.
                        if (waiter.Exception != null)
                        {
                            ExceptionsHandler.DisplayException(waiter.Exception);
                            return;
                        }

                        if (!string.IsNullOrEmpty(errorMessage))
                        {
                            throw new Exception(errorMessage);
                        }

                        List<string> pathsToCheck = GetPathsToCheck(result.AddWkTreeNode);

                        if (showDynamicPendingChangesView != null)
                            showDynamicPendingChangesView.CheckChanges(pathsToCheck);

                        if (pendingChangesUpdater != null)
                        {
                            pendingChangesUpdater.Update(DateTime.Now);
                        }

                        if (incomingChangesUpdater != null)
                            incomingChangesUpdater.Update(DateTime.Now);

                        if (shelvedChangesUpdater != null)
                            shelvedChangesUpdater.Update(DateTime.Now);

                        if (itemsView != null)
                            itemsView.RefreshAndSelect();

                        if (endOperationDelegate != null)
                            endOperationDelegate.Invoke();
                    });
        }

        /// <summary>
        /// Flattens each added tree into full paths, starting from that tree's root path.
        /// </summary>
        static List<string> GetPathsToCheck(AddWorkspaceTreeNode[] addWorkspaceTreeNode)
        {
            List<string> result = new List<string>();

            foreach (AddWorkspaceTreeNode row in addWorkspaceTreeNode)
            {
                AddPathsRecursively(row.Node, row.RootPath, result);
            }

            return result;
        }

        /// <summary>
        /// Adds the node's own path, then each file child's path, recursing into directory children
        /// with this node's path as their parent. For root C:/wk and a node src holding a.cs and a
        /// directory lib with b.cs, the list becomes C:/wk/src, C:/wk/src/a.cs, C:/wk/src/lib,
        /// C:/wk/src/lib/b.cs.
        /// </summary>
        static void AddPathsRecursively(
            WorkspaceTreeNode treeNode, string parentPath, List<string> pathList)
        {
            parentPath = Path.Combine(parentPath, treeNode.Name);
            pathList.Add(parentPath);

            if (!treeNode.HasChildren)
                return;

            foreach (WorkspaceTreeNode child in treeNode.Children)
            {
                string childPath = Path.Combine(parentPath, child.Name);

                // childPath is used only for files; a directory child rebuilds the same path
                // inside the recursive call.
                if (child.RevInfo.Type == EnumRevisionType.enDirectory)
                {
                    AddPathsRecursively(child, parentPath, pathList);
                }
                else
                {
                    pathList.Add(childPath);
                }
            }
        }
    }
}
