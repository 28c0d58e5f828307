/*
 * Reverts selected workspace items to their loaded revisions by downloading those revisions again,
 * inside a workspace lock and transaction. UndoChanges asks the user to confirm and starts
 * cancelable progress. It then runs UndoChangesInWorkspaceTransaction on a worker while a progress
 * callback polls mProgress. DoUndoChanges creates mProgress and queues one download per node that
 * has revision info. AfterUndoChanges refreshes the updaters and views, reports collected errors,
 * and clears mProgress.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using static Codice.Client.BaseCommands.BuildProgressSpeedAndRemainingTime;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;
using Codice.Client.GameUI.Update;
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

using PlasticGui;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public class UndoChangesOperation
    {
        /// <summary>
        /// Holds the collaborators the undo flow uses across its worker and UI callbacks, so one
        /// instance serves whole UndoChanges calls.
        /// </summary>
        public UndoChangesOperation(WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            IUpdateProgress updateProgress,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mViewHost = viewHost;
            mProgressControls = progressControls;
            mUpdateProgress = updateProgress;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
        }

        public void UndoChanges(List<ConfigurationTreeNodeWithFullPath> selectedNodes, bool isModal)
        {
            // The confirmation message uses the selected node count, including nodes that
            // DoUndoChanges later skips.
            if (!UserWantsUndo(selectedNodes.Count))
                return;

            mUpdateProgress.ShowCancelableProgress();
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoingChangedFiles));

            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(System.DateTime.Now);

            // isModal chooses between the modal and non-modal thread waiter.
            IThreadWaiter waiter = isModal ?
                ThreadWaiter.GetModalWaiter() :
                ThreadWaiter.GetWaiter();

            waiter.Execute(
                () => {
                    UndoChangesInWorkspaceTransaction(
                        mWkInfo,
                        Codice.CM.WorkspaceServer.TransactionManager.Get(),
                        selectedNodes);
                },
                () => {
                    mProgressControls.HideProgress();

                    // On failure the exception is shown and AfterUndoChanges is skipped, so
                    // mUpdateProgress.EndProgress is not called and mProgress is not cleared.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    AfterUndoChanges();
                },
                () => {
                    // mProgress is null until DoUndoChanges creates it on the worker, so early
                    // ticks draw nothing.
                    if (mProgress == null)
                        return;

                    mUpdateProgress.RefreshProgress(
                        mProgress,
                        UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                            mWkInfo.ClientPath, mProgress, progressState));
                });
        }

        void UndoChangesInWorkspaceTransaction(
            WorkspaceInfo wkInfo,
            ITransactionManager trManager,
            List<ConfigurationTreeNodeWithFullPath> selectedNodes)
        {
            // The lock is taken before the transaction and released in the outer finally, so the
            // workspace is unlocked on success, on rollback and on a failed
            // CreateMainWorkspaceTransaction alike.
            trManager.LockWorkspace(wkInfo, LockingOperationType.LockUndoing);
            try
            {
                try
                {
                    trManager.CreateMainWorkspaceTransaction(
                        wkInfo, LockingOperationType.LockUndoing);

                    DoUndoChanges(selectedNodes);

                    trManager.CommitMainWorkspaceTransaction(wkInfo);
                }
                catch
                {
                    // Any failure while creating the transaction, downloading or committing rolls
                    // the transaction back, and the rethrow passes the exception on to
                    // waiter.Exception for display.
                    trManager.RollbackMainWorkspaceTransaction(wkInfo);
                    throw;
                }
            } finally {
                trManager.UnlockWorkspace(wkInfo);
            }
        }

        void DoUndoChanges(List<ConfigurationTreeNodeWithFullPath> selectedNodes)
        {
            long totalSize = 0;
            int totalFiles = 0;
            // Created fresh on each run and shared with the progress callback and
            // AfterUndoChanges, which reads its ErrorMessages.
            mProgress = new UpdateProgress();

            IUpdateDownloader update = BuildUpdateDownloader.ForWorkspace(
                mWkInfo,
                Codice.Client.Common.CmConnection.Get().GetWorkspaceTreeHandler(),
                mProgress);

            foreach (var selectedNode in selectedNodes)
            {
                // Nodes without revision info are not downloaded and not counted. For example,
                // nodes of 10 and 20 bytes plus one without revision info give totals of 30 bytes
                // in 2 files.
                if (selectedNode.Node.RevInfo == null)
                    continue;

                totalFiles++;
                totalSize += selectedNode.Node.RevInfo.Size;

                update.DownloadFile(
                    selectedNode.Node.RepSpec,
                    selectedNode.Node.RevInfo,
                    selectedNode.FullPath,
                    selectedNode.Node.ItemFsProtection,
                    true);
            }

            // Totals are set only after every download is queued, just before DownloadPending runs
            // them, so progress has its totals by the time the downloads run.
            mProgress.SetTotals(totalSize, totalFiles, 0);
            update.DownloadPending();
        }

        void AfterUndoChanges()
        {
            mUpdateProgress.EndProgress();

            if (mPendingChangesUpdater != null)
                mPendingChangesUpdater.Update(System.DateTime.Now);

            if (mIncomingChangesUpdater != null)
                mIncomingChangesUpdater.Update(System.DateTime.Now);

            mViewHost.RefreshView(ViewType.WorkspaceExplorerView);
            mViewHost.RefreshView(ViewType.SearchView);

            // Per-file download errors do not fail the transaction. They are collected in
            // mProgress and shown together here.
            if (mProgress.ErrorMessages.Count != 0)
            {
                GuiMessage.ShowError(GetUndoChangesErrorMessage(mProgress.ErrorMessages));
            }

            // Clearing mProgress makes the progress callback stop drawing until the next run
            // creates a new one.
            mProgress = null;
        }

        string GetUndoChangesErrorMessage(List<ErrorMessage> errors)
        {
            string msg = PlasticLocalization.GetString(
                PlasticLocalization.Name.UndoingChangedFilesError);

            foreach (var error in errors)
            {
                // Each error adds a new line in the form " 'path' - message" under the localized
                // heading.
                msg += Environment.NewLine + string.Format(
                    " '{0}' - {1}",
                    error.Path,
                    error.Message);
            }

            return msg;
        }

        static bool UserWantsUndo(int elementsCount)
        {
            return GuiMessage.ShowYesNoQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequest),
                elementsCount == 1 ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequestMessageSingular) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequestMessagePlural, elementsCount));
        }

        UpdateProgress mProgress;

        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IProgressControls mProgressControls;
        readonly IUpdateProgress mUpdateProgress;
        readonly ViewHost mViewHost;
        readonly WorkspaceInfo mWkInfo;
    }
}
