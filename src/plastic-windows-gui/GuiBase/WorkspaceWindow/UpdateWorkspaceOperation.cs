/*
 * Runs a workspace update from the GUI. It shows progress and runs either a normal update or an
 * update to latest in the background. On completion it refreshes the pending, incoming and shelved
 * changes updaters and the views chosen by RefreshOptions. It passes itself to the update call as
 * IRunMergeDuringUpdate, and if the update reports a needed merge, the refresh is replaced by
 * opening incoming changes. A deleted working changeset with local changes skips the update and
 * offers to open pending changes instead.
 */
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common.Mount;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.PendingChanges;
using PlasticGui.WorkspaceWindow.Update;
using System;
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Update
{
    public class UpdateWorkspaceOperation : IRunMergeDuringUpdate
    {
        /// <summary>
        /// Bit flags chosen per run; All is 7, covering the title and both views.
        /// </summary>
        [Flags]
        public enum RefreshOptions
        {
            None = 0,
            Title = 1,
            ItemsView = 2,
            BranchExplorerView = 4,
            All = Title | ItemsView | BranchExplorerView
        }

        public enum UpdateType
        {
            Normal,
            UpdateToLatest
        }

        public UpdateWorkspaceOperation(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IUpdateReport updateReport,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater)
        {
            mWkInfo = wkInfo;
            mWindow = window;
            mSwitcher = switcher;
            mMergeViewLauncher = mergeViewLauncher;
            mUpdateReport = updateReport;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mWorkspaceModeNotificationUpdater = workspaceModeNotificationUpdater;
        }

        /// <summary>
        /// Only records that a merge was requested during the update; UpdateData reads the flag
        /// afterwards.
        /// </summary>
        void IRunMergeDuringUpdate.ProcessMerge(
            WorkspaceInfo wkInfo,
            MergeSource mergeSource,
            MountPointWithPath mount)
        {
            mPendingProcessMerge = true;
        }

        public void Run(
            UpdateType updateType,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            // The short overload refreshes everything.
            Run(updateType,
                endOperationDelegate,
                successOperationDelegate,
                RefreshOptions.All);
        }

        public void Run(
            UpdateType updateType,
            Action endOperationDelegate,
            Action successOperationDelegate,
            RefreshOptions refreshOptions)
        {
            // Reset at every run, so a merge flag from an earlier update cannot carry into this
            // one.
            mPendingProcessMerge = false;

            // When the window reports an operation in progress, nothing runs and neither delegate
            // is called.
            if (mWindow.CheckOperationInProgress())
                return;

            // A fresh notifier per run is shared by the progress display and the update call.
            mNotifier = new UpdateNotifier();

            mWindow.ShowUpdateProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UpdatingWorkspace),
                mNotifier);

            bool workspaceChangesetDeletedWithChanges = false;
            IUpdateResult updateResult = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate ()
                {
                    if (Plastic.API.IsWorkingChangesetDeleted(mWkInfo))
                    {
                        // Local changes only matter when the working changeset is gone: with
                        // changes the update is skipped, and without them it proceeds.
                        workspaceChangesetDeletedWithChanges =
                            Plastic.API.WorkspaceHasChanges(mWkInfo);

                        if (workspaceChangesetDeletedWithChanges)
                            return;
                    }

                    if (updateType == UpdateType.UpdateToLatest)
                    {
                        // this is passed so that ProcessMerge can be called while updating.
                        updateResult = Plastic.API.UpdateToLatest(
                            mWkInfo, UpdateFlags.None, this, mNotifier);
                        return;
                    }

                    updateResult = Plastic.API.Update(
                        mWkInfo.ClientPath, UpdateFlags.None, this, mNotifier);
                },
                delegate ()
                {
                    mWindow.EndUpdateProgress();

                    // endOperationDelegate runs on every completion before errors are checked, so
                    // it also runs after failures.
                    if (endOperationDelegate != null)
                        endOperationDelegate();

                    if (mWorkspaceModeNotificationUpdater != null)
                        mWorkspaceModeNotificationUpdater.Update();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        // On error there is no data refresh and no success delegate.
                        return;
                    }

                    if (!workspaceChangesetDeletedWithChanges)
                    {
                        UpdateData(updateResult, successOperationDelegate, refreshOptions);
                        return;
                    }

                    // Reached only when the update was skipped; a No answer leaves everything as
                    // it is.
                    if (!GuiMessage.ShowYesNoQuestion(
                            PlasticLocalization.GetString(PlasticLocalization.Name.WorkingChangesetDeletedTitle),
                            PlasticLocalization.GetString(PlasticLocalization.Name.WorkingChangesetDeletedMessage)))
                        return;

                    mSwitcher.ShowPendingChanges();
                });
        }

        void UpdateData(
            IUpdateResult updateResult,
            Action successOperationDelegate,
            RefreshOptions refreshOptions)
        {
            // A needed merge switches to the incoming changes view and skips the report, the
            // updater refreshes, the view refreshes and the success delegate.
            if (mPendingProcessMerge)
            {
                ShowIncomingChanges.FromUpdate(mWkInfo, mMergeViewLauncher);
                return;
            }

            // The report is shown only when the result carries at least one message.
            if (HasUpdateResult(updateResult))
                ShowUpdateReport(updateResult.GetMessages());

            if (mPendingChangesUpdater != null)
                mPendingChangesUpdater.Update(DateTime.Now);

            if (mIncomingChangesUpdater != null)
                mIncomingChangesUpdater.Update(DateTime.Now);

            if (mShelvedChangesUpdater != null)
                mShelvedChangesUpdater.Update(DateTime.Now);

            // Example: Title | ItemsView is 3, so the title and items view refresh, while 3 & 4 is
            // 0 and the branch explorer does not.
            if (HasFlag(refreshOptions, RefreshOptions.Title))
                mWindow.UpdateTitle();

            if (HasFlag(refreshOptions, RefreshOptions.ItemsView))
                mWindow.RefreshView(ViewType.ItemsView);

            if (HasFlag(refreshOptions, RefreshOptions.BranchExplorerView))
                mWindow.RefreshView(ViewType.BranchExplorerView);

            // successOperationDelegate runs last, after all refreshes.
            if (successOperationDelegate != null)
                successOperationDelegate();
        }

        void ShowUpdateReport(System.Collections.IList reportLines)
        {
            mUpdateReport.Show(mWkInfo, reportLines);
        }

        bool HasUpdateResult(IUpdateResult updateResult)
        {
            return updateResult != null && updateResult.GetMessages().Count > 0;
        }

        static bool HasFlag(RefreshOptions options, RefreshOptions flag)
        {
            // True only when every bit of flag is set in options.
            return (options & flag) == flag;
        }

        bool mPendingProcessMerge;
        IUpdateReport mUpdateReport;
        IViewSwitcher mSwitcher;
        IMergeViewLauncher mMergeViewLauncher;
        UpdateNotifier mNotifier;

        readonly IWorkspaceWindow mWindow;
        readonly WorkspaceInfo mWkInfo;
        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly IWorkspaceModeNotificationUpdater mWorkspaceModeNotificationUpdater;
    }
}
