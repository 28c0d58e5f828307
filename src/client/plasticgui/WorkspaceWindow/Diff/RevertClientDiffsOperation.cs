/*
 * Reverts selected diff entries in the workspace to their diff revisions after the user confirms.
 * The work delegate first resolves a workspace path and tree node for every entry, so a missing
 * item fails before anything is reverted. It then reverts the entries one by one, storing a
 * progress text that the progress delegate shows. The completion delegate hides progress and then
 * either displays the error or updates the pending and incoming changes, refreshes the items and
 * workspace explorer views, and calls endOperationDelegate.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Commands;
using Codice.Client.Commands.WkTree;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class RevertClientDiffsOperation
    {
        public static void RevertChanges(
            WorkspaceInfo wkInfo,
            List<ClientDiffInfo> diffs,
            IWorkspaceWindow window,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate)
        {
            // Declining the question ends the operation with no tracking, no progress and no
            // changes.
            if (!UserConfirmsRevert(guiMessage))
                return;

            TrackFeatureUseEvent.For(Plastic.API.GetRepositorySpec(wkInfo),
                "revert from diffs");

            progressControls.ShowProgress(GetRevertProgressText(diffs.Count));

            // Written by the work delegate and read by the progress delegate to show the current
            // item.
            string progressText = string.Empty;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(50);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    GetWorkspaceTreeNodes(wkInfo, diffs,
                        out List<WorkspaceTreeNode> wkNodes,
                        out List<string> wkPaths);

                    // wkNodes and wkPaths are index-aligned with diffs. An exception on one entry
                    // stops the loop and goes to the completion delegate; entries before it are
                    // already reverted.
                    for (int i = 0; i < diffs.Count; i++)
                    {
                        progressText = GetRevertingItemProgressText(
                            i + 1, diffs.Count, diffs[i].DiffWithMount.Difference.Path);

                        Plastic.API.RevertToClientDiffRevisions(
                            wkInfo,
                            diffs[i],
                            wkNodes[i],
                            wkPaths[i]);
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // On failure, no updater, view refresh or end delegate runs.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(
                            guiMessage, waiter.Exception);
                        return;
                    }

                    // Either updater may be null, and a null updater is skipped.
                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    window.RefreshView(ViewType.ItemsView);
                    window.RefreshView(ViewType.WorkspaceExplorerView);

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                },
                /*progressUpdateDelegate*/ delegate
                {
                    progressControls.ShowProgress(progressText);
                });
        }

        /// <summary>
        /// Fills both lists in the order of diffs. Throws CmException with
        /// CMD_GENERIC_ITEMDOESNOTEXIST when an entry has no workspace path, naming its diff path.
        /// It throws the same when the path has no tree node, naming the workspace path.
        /// </summary>
        static void GetWorkspaceTreeNodes(
            WorkspaceInfo wkInfo, List<ClientDiffInfo> diffs,
            out List<WorkspaceTreeNode> wkNodes, out List<string> wkPaths)
        {
            wkNodes = new List<WorkspaceTreeNode>(diffs.Count);

            wkPaths = CalculateItemWorkspacePath.FromClientDiffInfos(
                wkInfo, diffs);

            IWorkspaceTreeHandler workspaceTreeHandler =
                CmConnection.Get().GetWorkspaceTreeHandler();

            for (int i = 0; i < diffs.Count; i++)
            {
                string wkPath = wkPaths[i];

                if (string.IsNullOrEmpty(wkPath))
                    throw new CmException(
                        "CMD_GENERIC_ITEMDOESNOTEXIST",
                        diffs[i].DiffWithMount.Difference.Path);

                WorkspaceTreeNode wkNode =
                    workspaceTreeHandler.WkGetWorkspaceTreeNode(wkInfo, wkPath);

                if (wkNode == null)
                    throw new CmException(
                        "CMD_GENERIC_ITEMDOESNOTEXIST",
                        wkPath);

                wkNodes.Add(wkNode);
            }
        }

        static bool UserConfirmsRevert(IGuiMessage guiMessage)
        {
            return guiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmRevertTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmRevertToClientDiffsMessage));
        }

        /// <summary>
        /// One item uses the singular text; any other count, zero included, uses the plural text
        /// with the count.
        /// </summary>
        static string GetRevertProgressText(int itemsCount)
        {
            return itemsCount == 1 ?
                PlasticLocalization.GetString(PlasticLocalization.Name.RevertingItemsSingular) :
                PlasticLocalization.GetString(PlasticLocalization.Name.RevertingItemsPlural, itemsCount);
        }

        /// <summary>
        /// currentItemNum is 1-based, so the third of five entries passes 3 and 5.
        /// </summary>
        static string GetRevertingItemProgressText(
            int currentItemNum, int totalItemsCount, string path)
        {
            return PlasticLocalization.GetString(PlasticLocalization.Name.RevertingProgress,
                currentItemNum, totalItemsCount, path);
        }
    }
}
