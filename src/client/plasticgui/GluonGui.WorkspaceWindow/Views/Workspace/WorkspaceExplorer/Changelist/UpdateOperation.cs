/*
 * Updates the selected workspace items to their latest state and reports what could not be
 * updated. Update shows a cancelable progress and runs DoUpdate on a waiter thread, modal when
 * asked. On completion it hides progress, refreshes incoming changes and the explorer view, then
 * passes the report text to AfterUpdate. DoUpdate narrows the fully checked directories and the
 * out-of-date items to the selection, computes the out-of-date items under the tree reader lock,
 * and applies them through OutOfDateUpdate. When errors remain, the report dialog can start an
 * UpdateForcedOperation that receives this instance's mProgress, so the errors collected here
 * carry over to the forced update.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.BaseCommands.Triggers;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.GameUI;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI.Trees;
using Codice.Client.GameUI.Update;

using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Update;
using PlasticGui.Gluon;

using Codice.CM.Common;
using Codice.CM.Common.Partial;
using Codice.CM.Common.Update.Partial;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer;


namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer
{
    public class UpdateOperation
    {
        public UpdateOperation(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            IUpdateProgress updateProgress,
            PlasticGui.Gluon.IUpdateReport updateReport,
            IToolLauncher xMergeLauncher,
            IIncomingChangesUpdater incomingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mViewHost = viewHost;
            mProgressControls = progressControls;
            mGuiMessage = guiMessage;
            mUpdateProgress = updateProgress;
            mUpdateReport = updateReport;
            mXMergeLauncher = xMergeLauncher;
            mIncomingChangesUpdater = incomingChangesUpdater;
        }

        /// <summary>
        /// isModalOperation only chooses between the modal and the non-modal waiter; the work done
        /// is the same.
        /// </summary>
        public void Update(
            List<string> selectedPaths,
            bool isModalOperation)
        {
            mUpdateProgress.ShowCancelableProgress();
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UpdatingWorkspace));

            // Written by the background delegate and read by the completion delegate, which runs
            // after it.
            string updateReport = null;

            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(DateTime.Now);

            IThreadWaiter waiter = isModalOperation ?
                ThreadWaiter.GetModalWaiter() : ThreadWaiter.GetWaiter();

            waiter.Execute(
                () =>
                {
                    updateReport = DoUpdate(selectedPaths);
                },
                () =>
                {
                    // Progress is closed and the view is refreshed before the exception check, so
                    // the explorer shows whatever was applied even when the update failed.
                    mProgressControls.HideProgress();
                    mUpdateProgress.EndProgress();

                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    mViewHost.RefreshView(ViewType.WorkspaceExplorerView);

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(mGuiMessage, waiter.Exception);
                        return;
                    }

                    AfterUpdate(updateReport);
                },
                () =>
                {
                    // mProgress is null before DoUpdate creates it and again after AfterUpdate, so
                    // refresh ticks outside that window do nothing.
                    if (mProgress == null)
                        return;

                    mUpdateProgress.RefreshProgress(
                        mProgress,
                        UpdateProgressDataCalculator.CalculateProgressForWorkspaceUpdate(
                            mWkInfo.ClientPath, mProgress, progressState));
                });
        }

        string DoUpdate(List<string> selectedPaths)
        {
            // Errors from filtering, from the out-of-date calculation and from applying changes
            // all collect in this instance's ErrorMessages.
            mProgress = new UpdateProgress();

            SelectedItemsCache selectedCache = BuildSelectedCache(selectedPaths);

            List<FullyCheckedDirectory> fullyCheckedDirs =
                PartialUpdateCmdImpl.CalculateFullyCheckedDirsBasedOnWkMode(mWkInfo);

            // The fully checked directories for the workspace mode are trimmed against the
            // selection before they feed the out-of-date calculation.
            PartialUpdateFilter.FilterFullyCheckedDirectories(
                fullyCheckedDirs, selectedCache);

            OutOfDateItems outOfDateItems = CalculateOutOfDateItems(
                mWkInfo, mProgress, fullyCheckedDirs);

            IUpdateDownloader downloader = BuildUpdateDownloader.ForWorkspace(
                mWkInfo, CmConnection.Get().GetWorkspaceTreeHandler(),
                mProgress);

            // Out-of-date items outside the selection are dropped, and any problems found here go
            // into the same error list.
            PartialUpdateFilter.FilterSelectedOutOfDateItems(
                mWkInfo.ClientPath, outOfDateItems, selectedCache,
                false, mProgress.ErrorMessages,
                Codice.Client.Common.PathHelper.GetPathSorter());

            OutOfDateUpdate outOfDateUpdate = new OutOfDateUpdate(
                mWkInfo, downloader, new PartialUpdateTriggerRunner(), mProgress,
                new MergeSolvedFileConflicts(), mXMergeLauncher);

            // The per-mount list returned here is the only input for the report text built below.
            List<OutOfDateItemsByMount> withErrorByMountList = outOfDateUpdate.Run(
                outOfDateItems.GetOutOfDateItemsByMountList(
                    Codice.Client.Common.PathHelper.GetPathSorter()),
                outOfDateItems.GetFileConflicts(), MergeContributorType.Update);

            // The report text is built here and later appended to the update report in
            // AfterUpdate.
            return UpdateReportBuilder.BuildUpdateWorkspaceReport(
                withErrorByMountList, mWkInfo.ClientPath);
        }

        OutOfDateItems CalculateOutOfDateItems(WorkspaceInfo wkInfo,
            UpdateProgress progress,
            List<FullyCheckedDirectory> fullyCheckedDirs)
        {
            Codice.Client.Common.Tree.GameUITreeContent headTree = TreeLoader.GetHeadTree(wkInfo);

            Codice.Client.Commands.IWorkspaceTreeHandler repTreeHandler =
                CmConnection.Get().GetWorkspaceTreeHandler();

            // The reader lock is held while the local, head and internal changed trees are
            // compared, and the finally block releases it even when the calculation throws.
            repTreeHandler.AcquireReaderLock(wkInfo);

            try
            {
                return OutOfDateCalculator.CalculateOutOfDateItems(
                    wkInfo.ClientPath,
                    headTree.RootRepInfo.GetRepSpec(),
                    LocalTreeLoader.GetLocalTree(wkInfo),
                    headTree == null ? null : headTree.Tree,
                    WorkspaceTreeLoader.UnsafeGetInternalChangedTree(wkInfo),
                    fullyCheckedDirs, progress.ErrorMessages,
                    new OutOfDateCalculator.InvolvedChangedItems(),
                    GetOutOfDateCalculatorOptions.ForWorkspace(wkInfo),
                    Codice.Client.Common.PathHelper.GetPathComparison(),
                    Codice.Client.Common.PathHelper.GetPathSorter());
            }
            finally
            {
                repTreeHandler.ReleaseReaderLock(wkInfo);
            }
        }

        /// <summary>
        /// A non-empty report text is appended to the update report; an empty error list ends the
        /// operation without showing a dialog.
        /// </summary>
        void AfterUpdate(string updateReport)
        {
            if (!string.IsNullOrEmpty(updateReport))
            {
                mUpdateReport.AppendReport(updateReport);
            }

            if (mProgress.ErrorMessages.Count == 0)
            {
                // Clearing mProgress stops further progress refreshes for this instance.
                mProgress = null;
                return;
            }

            ShowUpdateReportDialog(mProgress.ErrorMessages);

            // The mProgress=null is done after the call to ShowUpdateReportDialog in order to not loose
            // the errors. The updateForced method needs the unaffected errors (those that can't be updateForced)
            // that were collected by this instance to merge them with changed items errors once update forced is done.
            mProgress = null;
        }

        SelectedItemsCache BuildSelectedCache(List<string> selectedPaths)
        {
            return BuildSelectedItemsCache.FromWorkspace(mWkInfo, selectedPaths);
        }

        /// <summary>
        /// The user's answer in the report decides whether a forced update follows; if they
        /// decline, the errors are only reported.
        /// </summary>
        void ShowUpdateReportDialog(List<ErrorMessage> errors)
        {
            UpdateReportResult result = mUpdateReport.ShowUpdateReport(mWkInfo, errors);

            if (!result.IsUpdateForcedRequested())
                return;

            UpdateForcedOperation updateForcedOperation = new UpdateForcedOperation(
                mWkInfo, mViewHost, mProgress,
                mProgressControls, mGuiMessage, mUpdateProgress,
                mUpdateReport, mIncomingChangesUpdater);

            updateForcedOperation.UpdateForced(
                result.UpdateForcedPaths,
                result.UnaffectedErrors);
        }

        UpdateProgress mProgress;

        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IProgressControls mProgressControls;
        readonly IGuiMessage mGuiMessage;
        readonly IUpdateProgress mUpdateProgress;
        readonly PlasticGui.Gluon.IUpdateReport mUpdateReport;
        readonly ViewHost mViewHost;
        readonly WorkspaceInfo mWkInfo;
        readonly IToolLauncher mXMergeLauncher;
    }
}
