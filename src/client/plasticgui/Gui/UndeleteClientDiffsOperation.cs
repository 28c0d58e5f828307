/*
 * Restores deleted diff entries to paths in the workspace. Undelete first asks for confirmation
 * and only prompts for a path when the default one is already used or its parent directory is
 * missing. UndeleteToSpecifiedPaths skips the confirmation and prompts for every item. Both entry
 * points go through UndeleteAskingRestorePathsIfNeeded, which gathers all paths on the calling
 * thread before any work starts. It then restores the items one by one on a background waiter,
 * reporting progress. On success it updates pending and incoming changes, refreshes views and
 * calls endOperationDelegate.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using Codice.CM.Common.Merge;

namespace PlasticGui.WorkspaceWindow.Diff
{
    public static class UndeleteClientDiffsOperation
    {
        /// <summary>
        /// The dialog's showSkipButton argument receives whether more than one diff is being
        /// restored, so skipping is offered only for multi-item selections. The explanation
        /// argument is empty when the dialog is shown because asking was forced.
        /// </summary>
        public interface IGetRestorePathDialog
        {
            GetRestorePathData GetRestorePath(
                string wkPath,
                string restorePath,
                string explanation,
                bool isDirectory,
                bool showSkipButton);
        }

        /// <summary>
        /// Passes forceToAsk true, so the user picks a path for every item and no confirmation
        /// question is shown.
        /// </summary>
        public static void UndeleteToSpecifiedPaths(
            WorkspaceInfo wkInfo,
            List<ClientDiffInfo> diffs,
            IRefreshView refreshView,
            IProgressControls progressControls,
            IGetRestorePathDialog getRestorePathDialog,
            IGuiMessage guiMessage,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate)
        {
            UndeleteAskingRestorePathsIfNeeded(
                wkInfo, diffs, refreshView, progressControls,
                getRestorePathDialog, guiMessage, pendingChangesUpdater,
                incomingChangesUpdater, endOperationDelegate,
                forceToAsk: true);
        }

        /// <summary>
        /// Declining the yes/no question returns before any dialog, progress or callback.
        /// </summary>
        public static void Undelete(
            WorkspaceInfo wkInfo,
            List<ClientDiffInfo> diffs,
            IRefreshView refreshView,
            IProgressControls progressControls,
            IGetRestorePathDialog getRestorePathDialog,
            IGuiMessage guiMessage,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate)
        {
            if (!UserConfirmsUndelete(guiMessage))
                return;

            UndeleteAskingRestorePathsIfNeeded(
                wkInfo, diffs, refreshView, progressControls,
                getRestorePathDialog, guiMessage, pendingChangesUpdater,
                incomingChangesUpdater, endOperationDelegate,
                forceToAsk: false);
        }

        static void UndeleteAskingRestorePathsIfNeeded(WorkspaceInfo wkInfo,
            List<ClientDiffInfo> diffs,
            IRefreshView refreshView,
            IProgressControls progressControls,
            IGetRestorePathDialog getRestorePathDialog,
            IGuiMessage guiMessage,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate,
            bool forceToAsk)
        {
            // Parallel lists filled by GetRestorePaths: restorePaths[i] is where diffsToRestore[i]
            // goes.
            List<ClientDiffInfo> diffsToRestore;
            List<string> restorePaths;
            bool isCancelled;

            GetRestorePaths(
                wkInfo.ClientPath,
                diffs,
                getRestorePathDialog,
                forceToAsk,
                out diffsToRestore,
                out restorePaths,
                out isCancelled);

            // Cancelling any single path dialog aborts the whole operation, even for items whose
            // paths were already chosen.
            if (isCancelled)
                return;

            // If every item was skipped, or the input was empty, the method returns here. No event
            // is tracked, no progress is shown and endOperationDelegate is not called.
            if (diffsToRestore.Count == 0)
                return;

            TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(wkInfo),
                "undelete from diffs");

            progressControls.ShowProgress(GetUndeletingItemsProgressText(diffsToRestore.Count));
            // Written by the worker delegate and read by the progress delegate, which displays the
            // latest item text.
            string progressText = string.Empty;
            IThreadWaiter waiter = ThreadWaiter.GetWaiter(50);
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Items are restored in order. An exception ends the loop, so later items are
                    // not attempted, and the error is shown by the after-operation delegate.
                    for (int i = 0; i < diffsToRestore.Count; i++)
                    {
                        // The index is shown 1-based, so the second of five items reads as 2 of 5,
                        // with the path relative to the workspace root.
                        progressText = GetUndeletingItemProgressText(
                            i+1, diffsToRestore.Count,
                            WorkspacePath.GetWorkspaceRelativePath(wkInfo.ClientPath, restorePaths[i]));
                        PlasticGui.Plastic.API.UndeleteClientDiff(
                            diffsToRestore[i], restorePaths[i]);
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // On failure the method returns right after showing the error, so the
                    // updaters, view refreshes and endOperationDelegate are all skipped.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(guiMessage, waiter.Exception);
                        return;
                    }

                    // Every follow-up collaborator is optional; null ones are skipped.
                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    if (refreshView != null)
                    {
                        refreshView.ForType(ViewType.ItemsView);
                        refreshView.ForType(ViewType.WorkspaceExplorerView);
                    }

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                },
                /*progressOperationDelegate*/ delegate
                {
                    progressControls.ShowProgress(progressText);
                });
        }

        /// <summary>
        /// Walks the diffs in input order and appends to both outputs together, keeping them
        /// index-aligned. Skip leaves the item out of both lists. Cancel returns at once with
        /// isCancelled set and partly filled lists, which the caller ignores.
        /// </summary>
        static void GetRestorePaths(
            string wkPath,
            List<ClientDiffInfo> diffs,
            IGetRestorePathDialog getRestorePathDialog,
            bool forceToAsk,
            out List<ClientDiffInfo> diffsToRestore,
            out List<string> restorePaths,
            out bool isCancelled)
        {
            diffsToRestore = new List<ClientDiffInfo>(diffs.Count);
            restorePaths = new List<string>(diffs.Count);
            isCancelled = false;
            // Decides whether the dialog offers a skip button.
            bool isMultipleSelection = diffs.Count > 1;

            foreach (ClientDiffInfo clientDiff in diffs)
            {
                GetRestorePathData getRestorePathData =
                    GetRestorePath(wkPath, clientDiff, isMultipleSelection, IsDirectory(clientDiff),
                        getRestorePathDialog, forceToAsk);

                if (getRestorePathData.Result == GetRestorePathData.ResultType.Cancel)
                {
                    isCancelled = true;
                    return;
                }

                if (getRestorePathData.Result == GetRestorePathData.ResultType.Skip)
                    continue;

                diffsToRestore.Add(clientDiff);
                restorePaths.Add(getRestorePathData.Path);
            }
        }

        /// <summary>
        /// Starts from the diff's own path mapped into the workspace. Forced asking always shows
        /// the dialog. Otherwise an already used path is checked first, then a missing parent
        /// directory, each showing the dialog with its explanation. Only when both checks pass is
        /// the default path returned as OK without any dialog.
        /// </summary>
        static GetRestorePathData GetRestorePath(
            string wkPath,
            ClientDiffInfo clientDiff,
            bool isMultipleSelection,
            bool isDirectory,
            IGetRestorePathDialog getRestorePathDialog,
            bool forceToAsk)
        {
            string restorePath = GetRestorePathFromDiff(wkPath, clientDiff);

            if (forceToAsk)
            {
                return getRestorePathDialog.GetRestorePath(
                    wkPath, restorePath, string.Empty, isDirectory, isMultipleSelection);
            }

            if (ValidateRestorePath.IsPathAlreadyUsed(restorePath))
            {
                return getRestorePathDialog.GetRestorePath(
                    wkPath, restorePath,
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.EnterRestorePathFormIsPathAlreadyUsedExplanation),
                    isDirectory, isMultipleSelection);
            }

            if (!Directory.Exists(PathHelper.GetParentPath(restorePath)))
            {
                return getRestorePathDialog.GetRestorePath(
                    wkPath, restorePath,
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.EnterRestorePathFormParentDoesNotExistExplanation),
                    isDirectory, isMultipleSelection);
            }

            return new GetRestorePathData(restorePath, GetRestorePathData.ResultType.OK);
        }

        static string GetRestorePathFromDiff(string wkPath, ClientDiffInfo clientDiff)
        {
            // Maps the diff's repository path under the workspace root using the platform's
            // directory separator.
            return WorkspacePath.GetWorkspacePathFromCmPath(
                wkPath, clientDiff.DiffWithMount.Difference.Path, Path.DirectorySeparatorChar);
        }

        static string GetUndeletingItemsProgressText(int itemsCount)
        {
            // A single item gets the singular text; any other count goes into the plural text.
            return itemsCount == 1 ?
                PlasticLocalization.GetString(PlasticLocalization.Name.UndeletingItemsSingular) :
                PlasticLocalization.GetString(PlasticLocalization.Name.UndeletingItemsPlural, itemsCount);
        }

        static string GetUndeletingItemProgressText(
            int currentItemNum, int totalItemsCount, string restorePath)
        {
            // Formats the 1-based position, the total and the path into the per-item progress
            // message.
            return PlasticLocalization.GetString(
                PlasticLocalization.Name.RevertingProgress, currentItemNum, totalItemsCount, restorePath);
        }

        static bool IsDirectory(ClientDiffInfo clientDiff)
        {
            return clientDiff.DiffWithMount.Difference.IsDirectory;
        }

        static bool UserConfirmsUndelete(IGuiMessage guiMessage)
        {
            // True only when the user answers yes.
            return guiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmUndeleteTitle),
                PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmUndeleteMessage));
        }
    }
}
