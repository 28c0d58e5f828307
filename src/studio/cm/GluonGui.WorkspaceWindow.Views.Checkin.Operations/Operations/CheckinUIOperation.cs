/*
 * Runs a partial checkin or partial shelve from the GUI in three chained stages. Checkin searches
 * for dependencies of the selected changes and adds them. CheckinWithLocalChanges applies local
 * changes to get the paths to submit. PerformCheckin runs the partial checkin operation and
 * refreshes upload progress while it runs. Each stage does its work through a thread waiter and
 * continues in that waiter's completion delegate, so later stages start only after earlier ones
 * finish. File conflicts are offered for merging; other conflicts are shown so the user can filter
 * them out and retry. Success, after-trigger errors, cancelled conflict dialogs and merges that
 * finish without error all end in AfterCheckinOperation.
 */
using System;
using System.Collections.Generic;
using System.IO;

using Gluon;
using GluonGui.Dialog;

using PlasticGui;
using Codice.Client.Common.Threading;
using Codice.Client.Commands;
using Codice.Client.Commands.CheckIn;
using Codice.CM.Common;
using Codice.CM.Common.Checkin.Partial;
using Codice.CM.Common.Partial;
using Codice.LogWrapper;
using PlasticGui.WorkspaceWindow.PendingChanges;
using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Config;
using Codice.Client.Common;
using Codice.Client.GameUI.Checkin;
using static Codice.Client.Common.GuiMessage;
using ApplyLocalChanges = PlasticGui.WorkspaceWindow.PendingChanges.ApplyLocalChanges;

namespace GluonGui.WorkspaceWindow.Views.Checkin.Operations
{
    /// <summary>
    /// Holds no per-run state beyond its readonly collaborators, so every call threads comment,
    /// flags and delegates through each stage as parameters.
    /// </summary>
    public class CheckinUIOperation
    {
        /// <summary>
        /// Used both to ask whether file conflicts should be merged and to confirm filtering other
        /// conflicts; in both cases only a Result of Ok counts as acceptance.
        /// </summary>
        public interface ICheckinConflictsDialog
        {
            Dialog.Result Show(
                IList<CheckinConflict> conflicts,
                PlasticLocalization.Name dialogTitle,
                PlasticLocalization.Name dialogExplanation,
                PlasticLocalization.Name okButtonCaption);
        }

        /// <summary>
        /// Lets the operation show or hide a warning in the checkin view and clear the typed
        /// comment after a successful checkin.
        /// </summary>
        public interface ICheckinView
        {
            void ExpandWarningMessagePanel(string text);
            void CollapseWarningMessagePanel();
            void ClearComments();
        }

        /// <summary>
        /// The dependencies dialog is not stored; it is only handed to the DependenciesHandler
        /// built here.
        /// </summary>
        public CheckinUIOperation(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            ICheckinConflictsDialog checkinConflictsDialog,
            DependenciesHandler.IDependenciesDialog dependenciesDialog,
            ICheckinView checkinView,
            ICheckinProgress checkinProgress,
            IToolLauncher xMergeLauncher,
            PlasticGui.WorkspaceWindow.IPendingChangesUpdater pendingChangesUpdater)
        {
            mWkInfo = wkInfo;
            mViewHost = viewHost;
            mProgressControls = progressControls;
            mGuiMessage = guiMessage;
            mCheckinConflictsDialog = checkinConflictsDialog;
            mCheckinView = checkinView;
            mCheckinProgress = checkinProgress;
            mXMergeLauncher = xMergeLauncher;
            mPendingChangesUpdater = pendingChangesUpdater;

            mDependenciesHandler = new DependenciesHandler(
                mWkInfo,
                dependenciesDialog,
                new CheckinChangesDependenciesChecker());
        }

        /// <summary>
        /// Entry point for a checkin or shelve: it finds dependencies among dependenciesCandidates
        /// and adds them to changesToCheckin, then hands the grown list to CheckinWithLocalChanges.
        /// </summary>
        public void Checkin(
            List<ChangeInfo> changesToCheckin,
            List<ChangeInfo> dependenciesCandidates,
            string comment,
            bool bKeepLock,
            bool bShelve,
            Action dontAskAgainUndoLinkClick,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            // The tracked feature name depends only on bShelve, so shelves and checkins are
            // counted separately.
            Codice.Client.Common.EventTracking.TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(mWkInfo),
                bShelve ? "create partial shelveset" : "partial checkin");
            
            string progressText = PlasticLocalization.GetString(PlasticLocalization.Name.SearchingDependencies);
            mProgressControls.ShowProgress(progressText);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                delegate
                {
                    mDependenciesHandler.SearchDependencies(
                        changesToCheckin,
                        dependenciesCandidates);

                    // progressText is captured by all three delegates, so changing it here on the
                    // worker thread makes the third delegate switch its shown message from
                    // searching to applying dependencies.
                    progressText = PlasticLocalization.GetString(PlasticLocalization.Name.ApplyingDependencies);
                    // Mutates changesToCheckin in place; the completion delegate then passes that
                    // same list on, so added dependencies are checked in too.
                    mDependenciesHandler.AddDependenciesToSelectedItems(changesToCheckin);
                },
                delegate
                {
                    // On failure the progress is hidden and the chain stops, so
                    // CheckinWithLocalChanges and the caller's end delegates are never reached.
                    if (waiter.Exception != null)
                    {
                        mProgressControls.HideProgress();
                        ExceptionsHandler.DisplayException(
                            mGuiMessage,
                            waiter.Exception);
                        return;
                    }

                    CheckinWithLocalChanges(
                        changesToCheckin,
                        comment,
                        bKeepLock,
                        bShelve,
                        dontAskAgainUndoLinkClick,
                        undoEndOperationDelegate,
                        endOperationDelegate,
                        successOperationDelegate);
                },
                delegate
                {
                    mProgressControls.ShowProgress(progressText);
                });
        }

        /// <summary>
        /// Turns the selected changes into the concrete paths to submit and, for a shelve, first
        /// asks whether to undo changes afterwards.
        /// </summary>
        public void CheckinWithLocalChanges(
            List<ChangeInfo> selectedItems,
            string comment,
            bool bKeepLock,
            bool bShelve,
            Action dontAskAgainUndoLinkClick,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            // With nothing selected the progress started by Checkin is hidden and no delegate is
            // called.
            if (selectedItems == null || selectedItems.Count == 0)
            {
                mProgressControls.HideProgress();
                return;
            }

            // Ask stays as the value for a plain checkin; for a shelve it is replaced by the
            // user's answer.
            UndoShelveBehavior undoShelveBehavior = UndoShelveBehavior.Ask;

            if (bShelve)
            {
                undoShelveBehavior = UndoChangesAfterShelve.AskUser(
                    dontAskAgainUndoLinkClick);

                // An Ask result after asking means no choice was made, so the shelve is abandoned
                // without calling any delegate.
                if (undoShelveBehavior == UndoShelveBehavior.Ask)
                {
                    mProgressControls.HideProgress();
                    return;
                }
            }

            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.ApplyLocalChanges));

            // These holders carry results from the worker delegate to the completion delegate,
            // which run on different threads.
            ThreadSafeValue<string[]> pathsToCi = new ThreadSafeValue<string[]>();
            ThreadSafeValue<List<string>> localPathsToInclude = new ThreadSafeValue<List<string>>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter(10);
            waiter.Execute(
                delegate
                {
                    LocalChangesApplierResult applierResult =
                        ApplyLocalChanges.Apply(
                            mWkInfo,
                            selectedItems,
                            bShelve ? ApplyLocalChanges.Operation.Shelve : ApplyLocalChanges.Operation.Checkin);

                        // A null applier result yields null paths, which are still passed on to
                        // PerformCheckin.
                        pathsToCi.Value = applierResult == null ?
                            null : applierResult.PendingChangesPaths.ToArray();

                        // Extra local paths are only computed for a shelve; they are taken from
                        // the applier's ignored errors and stay null for a checkin.
                        localPathsToInclude.Value = !bShelve || applierResult == null ? null :
                            Codice.Client.BaseCommands.CheckIn.GetPathsNotCheckedOutWithLockErrors.Get(applierResult.IgnoredErrors);
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        mProgressControls.HideProgress();
                        ExceptionsHandler.DisplayException(
                            mGuiMessage,
                            waiter.Exception);
                        return;
                    }

                    // The first attempt passes null as the conflicts filter; retries in
                    // PerformCheckin pass a filled list instead.
                    PerformCheckin(
                        pathsToCi.Value,
                        comment,
                        localPathsToInclude.Value,
                        bKeepLock,
                        bShelve,
                        null,
                        undoEndOperationDelegate,
                        endOperationDelegate,
                        successOperationDelegate,
                        undoShelveBehavior == UndoShelveBehavior.UndoChanges);
                });
        }

        /// <summary>
        /// Runs one partial checkin attempt and decides what follows: finish, merge files, or call
        /// itself again with a larger conflicts filter.
        /// </summary>
        void PerformCheckin(
            string[] paths,
            string comment,
            List<string> localPathsToInclude,
            bool bKeepLock,
            bool bShelve,
            IList<CheckinConflict> conflictingChangesToFilter,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate,
            bool bUserWantsUndoChangesAfterShelve)
        {
            // checkinResult is assigned on the worker thread and read in the completion delegate;
            // it stays null when the operation throws or creates nothing.
            CheckinTree checkinResult = null;
            IPartialCheckinOperation ciOp = null;
            CheckinProgress ciProgress = new CheckinProgress();
            ThreadSafeValue<CheckinConflictsException> conflictsError =
                new ThreadSafeValue<CheckinConflictsException>();
            // Created before the waiter starts so the progress delegate can poll it while the
            // checkin is running.
            ciOp = PlasticGui.Plastic.API.CreatePartialCheckinOperation(mWkInfo, ciProgress, bKeepLock, bShelve);

            // Passed by ref to the checkin call, which may set it; it is shown only when the
            // attempt had no conflicts.
            string logCheckinInIssueTrackerErrorMessage = null;
            mCheckinProgress.ShowProgress();
            mProgressControls.ShowProgress(PlasticLocalization.GetString(
                bShelve ?
                PlasticLocalization.Name.CreatingPartialShelveProgress :
                PlasticLocalization.Name.CheckingInPendingChangesProgress));

            // Records the start time so the progress calculator can derive speed and remaining
            // time from elapsed time.
            BuildProgressSpeedAndRemainingTime.ProgressData progressState =
                new BuildProgressSpeedAndRemainingTime.ProgressData(DateTime.Now);

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // Only CheckinConflictsException is caught, so conflicts become data for the
                    // dialogs below while every other exception surfaces through waiter.Exception.
                    try
                    {
                        checkinResult = ciOp.Checkin(
                            paths,
                            comment,
                            localPathsToInclude,
                            conflictingChangesToFilter,
                            CmConnection.Get().UnityOrgResolver,
                            ref logCheckinInIssueTrackerErrorMessage);
                    }
                    catch (CheckinConflictsException ex)
                    {
                        conflictsError.Value = ex;
                    }
                },
                delegate
                {
                    // Progress is hidden before any branch; a recursive retry shows it again when
                    // it starts.
                    mProgressControls.HideProgress();
                    mCheckinProgress.EndProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(
                            mGuiMessage,
                            waiter.Exception);

                        // An after-trigger exception, once shown, does not stop the post-checkin
                        // steps; any other exception ends the chain without calling the end
                        // delegates.
                        if (!(waiter.Exception is CmAfterTriggerException))
                            return;

                        AfterCheckinOperation(
                            comment,
                            paths,
                            localPathsToInclude,
                            bShelve,
                            checkinResult,
                            undoEndOperationDelegate,
                            endOperationDelegate,
                            successOperationDelegate,
                            bUserWantsUndoChangesAfterShelve);
                        return;
                    }

                    // File conflicts take precedence over other conflicts in the same exception;
                    // if the user declines the merge, the method returns without calling
                    // AfterCheckinOperation or any end delegate.
                    if (ContainsFileConflicts(conflictsError.Value))
                    {
                        bool bShouldMergeFiles = UserWantsToMergeFiles(
                            mCheckinConflictsDialog,
                            GetCheckinConflictsFromFileConflicts(
                                conflictsError.Value.Conflicts,
                                conflictsError.Value.FileConflicts));

                        if (bShouldMergeFiles)
                        {
                            RunFileMerges(conflictsError.Value, comment, paths,
                                localPathsToInclude, bShelve, checkinResult,
                                undoEndOperationDelegate, endOperationDelegate,
                                successOperationDelegate, bUserWantsUndoChangesAfterShelve);
                        }

                        return;
                    }

                    // A null result means no changeset was created, which is reported in the view;
                    // this check runs for both the no-conflict and the conflict paths below.
                    if (checkinResult == null)
                    {
                        mCheckinView.ExpandWarningMessagePanel(
                            PlasticLocalization.GetString(
                                PlasticLocalization.Name.NoCsetCreatedWarning));
                    }
                    else
                    {
                        mCheckinView.CollapseWarningMessagePanel();
                    }

                    if (conflictsError.Value == null)
                    {
                        // The comment is cleared only on this no-conflict path, so a conflicted
                        // attempt keeps the user's text.
                        if (!string.IsNullOrEmpty(logCheckinInIssueTrackerErrorMessage))
                            GuiMessage.ShowWarning(logCheckinInIssueTrackerErrorMessage);

                        mCheckinView.ClearComments();

                        AfterCheckinOperation(
                            comment,
                            paths,
                            localPathsToInclude,
                            bShelve,
                            checkinResult,
                            undoEndOperationDelegate,
                            endOperationDelegate,
                            successOperationDelegate,
                            bUserWantsUndoChangesAfterShelve);
                        return;
                    }

                    // Example: a first attempt hits conflicts A and B; confirming returns [A, B]
                    // and the retry filters them; if the retry then hits C, confirming adds it and
                    // the next retry filters [A, B, C].
                    conflictingChangesToFilter = GetConflictingChangesToFilter(
                        mCheckinConflictsDialog,
                        conflictsError.Value.Conflicts,
                        conflictingChangesToFilter);

                    // A null filter means the user did not confirm, so the run finishes without
                    // retrying and never undoes shelved changes.
                    if (conflictingChangesToFilter == null)
                    {
                        AfterCheckinOperation(
                            comment,
                            paths,
                            localPathsToInclude,
                            bShelve,
                            checkinResult,
                            undoEndOperationDelegate,
                            endOperationDelegate,
                            successOperationDelegate,
                            false);
                        return;
                    }

                    // The retry reuses the same paths and comment and builds a new checkin
                    // operation and progress object.
                    PerformCheckin(
                        paths,
                        comment,
                        localPathsToInclude,
                        bKeepLock,
                        bShelve,
                        conflictingChangesToFilter,
                        undoEndOperationDelegate,
                        endOperationDelegate,
                        successOperationDelegate,
                        bUserWantsUndoChangesAfterShelve);
                },
                delegate
                {
                    // The upload block is updated before computing progress so the calculated data
                    // reflects the operation's current block.
                    ciOp.UpdateCurrentUploadBlock();

                    CheckinProgressData ciProgressData = CheckinProgressDataCalculator.CalculateProgress(
                        ciProgress,
                        progressState,
                        mProgressRender,
                        mWkInfo.ClientPath,
                        bShelve);
                    mCheckinProgress.RefreshProgress(ciProgressData);
                });
        }

        /// <summary>
        /// True only when the exception exists and carries at least one file conflict.
        /// </summary>
        static bool ContainsFileConflicts(
            CheckinConflictsException conflictsError)
        {
            return conflictsError != null
                && conflictsError.FileConflicts != null
                && conflictsError.FileConflicts.Count > 0;
        }

        /// <summary>
        /// Merges each file conflict from the exception, drops the merged ones from both conflict
        /// lists, reports how many were merged and then finishes without retrying the checkin.
        /// </summary>
        void RunFileMerges(
            CheckinConflictsException conflictsException,
            string comment,
            string[] paths,
            List<string> localPathsToInclude,
            bool bShelve,
            CheckinTree checkinResult,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate,
            bool bUserWantsUndoChangesAfterShelve)
        {
            // Both values are written on the worker thread and read in the completion delegate to
            // choose the warning text.
            bool bAllItemsWereMerged = true;
            List<GluonFileConflict> mergedFileConflicts = new List<GluonFileConflict>();
            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // One type checker is shared by every merge in the loop.
                    FileTypeChecker fileTypeChecker = new FileTypeChecker(GlobalConfig.Instance, mWkInfo, true);
                    foreach (GluonFileConflict fileConflict in conflictsException.FileConflicts)
                    {
                        // Maps the conflict's repository path to a local workspace path under the
                        // workspace root.
                        string workspaceItem = WorkspacePath.GetWorkspacePathFromCmPath(
                            mWkInfo.ClientPath, fileConflict.CmPath, Path.DirectorySeparatorChar);

                        // Each file is merged with the Theirish contributor type; a failed merge
                        // only clears the all-merged flag and the loop goes on.
                        if (!MergeGluonFileConflict.Merge(
                                mWkInfo, Codice.Client.BaseCommands.Merge.MergeContributorType.Theirish,
                                fileConflict, workspaceItem,
                                fileTypeChecker, mXMergeLauncher))
                        {
                            bAllItemsWereMerged = false;
                            continue;
                        }

                        mergedFileConflicts.Add(fileConflict);
                    }

                    // With nothing merged the exception's lists are left unchanged.
                    if (mergedFileConflicts.Count == 0)
                        return;

                    // NOTE: Remove the merged items from the Conflicts List and the FileConflicts from the
                    // CheckinConflict Exception so the pending changes must be recalculated.
                    for (int i = conflictsException.Conflicts.Count - 1; i >= 0; i--)
                    {
                        // Iterating from the end keeps the indexes still to visit valid after each
                        // RemoveAt.
                        if (IsMergedFileConflict(conflictsException.Conflicts[i], mergedFileConflicts))
                        {
                            conflictsException.Conflicts.RemoveAt(i);
                        }
                    }

                    foreach (GluonFileConflict fileConflict in mergedFileConflicts)
                    {
                        conflictsException.FileConflicts.Remove(fileConflict);
                    }
                },
                delegate
                {
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(
                            mGuiMessage,
                            waiter.Exception);
                        return;
                    }

                    // The checks run in order so later ones win: 0 of 3 merged gives the none
                    // warning, 2 of 3 the some warning, 3 of 3 the all warning.
                    PlasticLocalization.Name warningText = PlasticLocalization.Name.NoFileConflictsWereMergedWarning;
                    if (mergedFileConflicts.Count > 0)
                        warningText = PlasticLocalization.Name.SomeFileConflictsWereMergedWarning;
                    if (bAllItemsWereMerged)
                        warningText = PlasticLocalization.Name.AllFileConflictsWereMergedWarning;

                    mCheckinView.ExpandWarningMessagePanel(PlasticLocalization.GetString(warningText));

                    // checkinResult is the one from the conflicted attempt, so Finish calls the
                    // success delegate only if that attempt produced a changeset.
                    AfterCheckinOperation(comment, paths, localPathsToInclude, bShelve, checkinResult,
                                          undoEndOperationDelegate, endOperationDelegate,
                                          successOperationDelegate, bUserWantsUndoChangesAfterShelve);
                }
            );
        }

        /// <summary>
        /// A conflict matches a merged file only when both its item id and its mount id are equal.
        /// </summary>
        static bool IsMergedFileConflict(
            CheckinConflict conflict, List<GluonFileConflict> mergedFileConflicts)
        {
            foreach (GluonFileConflict fileConflict in mergedFileConflicts)
            {
                if (!conflict.ItemId.Equals(fileConflict.ItemId))
                    continue;

                if (!conflict.Mount.Id.Equals(fileConflict.Mount.Id))
                    continue;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds one entry per file conflict, in file-conflict order, by finding the conflict with
        /// the same item id and mount id; an entry with no match adds Find's default value.
        /// </summary>
        static List<CheckinConflict> GetCheckinConflictsFromFileConflicts(
            List<CheckinConflict> conflicts,
            List<GluonFileConflict> gluonFileConflicts)
        {
            List<CheckinConflict> fileCheckinConflict = new List<CheckinConflict>();
            for (int i = 0; i < gluonFileConflicts.Count; i++)
            {
                fileCheckinConflict.Add(conflicts.Find(
                    c => c.ItemId.Equals(gluonFileConflicts[i].ItemId)
                    && c.Mount.Id.Equals(gluonFileConflicts[i].Mount.Id)));
            }

            return fileCheckinConflict;
        }

        /// <summary>
        /// Shows the conflicts with merge captions; only Ok is taken as consent to merge.
        /// </summary>
        static bool UserWantsToMergeFiles(
            ICheckinConflictsDialog checkinConflictsDialog,
            List<CheckinConflict> conflicts)
        {
            Dialog.Result userAnswer = checkinConflictsDialog.Show(
                conflicts,
                PlasticLocalization.Name.CheckinConflictsToMergeTitle,
                PlasticLocalization.Name.CheckinConflictsToMergeExplanation,
                PlasticLocalization.Name.MergeButton);

            return userAnswer == Dialog.Result.Ok;
        }

        /// <summary>
        /// Returns null unless the user pressed Ok; otherwise returns the new conflicts, appended
        /// to the existing filter list when one is passed in.
        /// </summary>
        static IList<CheckinConflict> GetConflictingChangesToFilter(
            ICheckinConflictsDialog checkinConflictsDialog,
            IList<CheckinConflict> checkinConflicts,
            IList<CheckinConflict> conflictingChangesToFilter)
        {
            Dialog.Result userAnswer = checkinConflictsDialog.Show(
                checkinConflicts,
                PlasticLocalization.Name.CheckinConflictsTitle,
                PlasticLocalization.Name.CheckinConflictsExplanation,
                PlasticLocalization.Name.OkButton);

            if (userAnswer != Dialog.Result.Ok)
                return null;

            // On the first retry the dialog's own list becomes the filter, so later appends modify
            // that same list.
            if (conflictingChangesToFilter == null)
                return checkinConflicts;

            foreach (CheckinConflict conflict in checkinConflicts)
                conflictingChangesToFilter.Add(conflict);

            return conflictingChangesToFilter;
        }

        /// <summary>
        /// Shared ending for finished runs: saves the comment, then either undoes shelved changes
        /// before finishing or finishes at once.
        /// </summary>
        void AfterCheckinOperation(
            string comment,
            string[] paths,
            List<string> localPathsToInclude,
            bool bShelve,
            CheckinTree checkinResult,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate,
            bool bUserWantsUndoChangesAfterShelve)
        {
            // The comment is saved on every path that reaches here, including after-trigger errors
            // and file merges.
            SaveCheckinComment(comment);

            // Undo is only done for a shelve when the user chose to undo changes after shelving.
            if (bShelve && bUserWantsUndoChangesAfterShelve)
            {
                UndoChangesAndFinish(paths, localPathsToInclude, checkinResult,
                    undoEndOperationDelegate, endOperationDelegate, successOperationDelegate);
                return;
            }

            Finish(bShelve, checkinResult, endOperationDelegate, successOperationDelegate);
        }

        /// <summary>
        /// Refreshes views first, then calls the end delegate, and calls the success delegate only
        /// when a changeset result exists.
        /// </summary>
        void Finish(
            bool bShelve,
            CheckinTree checkinResult,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            RefreshCheckinViews(bShelve);

            if (endOperationDelegate != null)
                endOperationDelegate();

            if (checkinResult == null)
                return;

            // The success delegate receives the repository spec and id of the created changeset.
            if (successOperationDelegate != null)
                successOperationDelegate(
                    checkinResult.RepInfo.GetRepSpec(),
                    checkinResult.CreatedChangesetId);
        }

        /// <summary>
        /// Pending changes are refreshed with the current time when an updater is given; shelves
        /// refresh the shelves view, and checkins refresh undelete and history views instead.
        /// </summary>
        void RefreshCheckinViews(bool bShelve)
        {
            if (mPendingChangesUpdater != null)
                mPendingChangesUpdater.Update(DateTime.Now);

            mViewHost.RefreshView(ViewType.WorkspaceExplorerView);
            mViewHost.RefreshView(ViewType.LocksView);

            if (bShelve)
            {
                mViewHost.RefreshView(ViewType.ShelvesView);
                return;
            }

            mViewHost.RefreshView(ViewType.UndeleteView);
            mViewHost.RefreshView(ViewType.HistoryView);
        }

        /// <summary>
        /// Stores the comment under a CheckinView key for this workspace, keeping no more than the
        /// configured comments history size.
        /// </summary>
        void SaveCheckinComment(string value)
        {
            PlasticGui.WorkspaceWindow.RecentCommentsSettings.SaveRecentComment(
                         PlasticGuiConfig.GetConfigFile(),
                         "CheckinView", mWkInfo.Id,
                         PlasticGuiConfig.Get().Configuration.CommentsHistorySize,
                         value);
        }

        /// <summary>
        /// Undoes the paths that were just shelved plus any extra local paths, then finishes as a
        /// shelve.
        /// </summary>
        void UndoChangesAndFinish(
            string[] paths,
            List<string> localPathsToInclude,
            CheckinTree checkinResult,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            mProgressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoingPendingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // A new list is made from the paths array before it is handed to the undo
                    // call.
                    UndoShelvedChanges.Undo(
                        mWkInfo,
                        new List<string>(paths),
                        localPathsToInclude);
                },
                delegate
                {
                    mProgressControls.HideProgress();

                    // If the undo fails, the error is shown and neither the undo delegate nor
                    // Finish is called.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The undo delegate runs before Finish, so it comes before the view refresh
                    // and the end and success delegates.
                    if (undoEndOperationDelegate != null)
                        undoEndOperationDelegate();

                    Finish(true, checkinResult, endOperationDelegate, successOperationDelegate);
                });
        }

        /// <summary>
        /// Built once in the constructor and used to search and add dependencies in Checkin.
        /// </summary>
        readonly DependenciesHandler mDependenciesHandler;

    /// <summary>
    /// Built once from localized strings and passed to every progress calculation in
    /// PerformCheckin.
    /// </summary>
    readonly Codice.Client.BaseCommands.CheckIn.Progress.CheckinUploadProgressRender mProgressRender = new Codice.Client.BaseCommands.CheckIn.Progress.CheckinUploadProgressRender(
        PlasticLocalization.GetString(PlasticLocalization.Name.CheckinProgressMultiThreadUploading),
        PlasticLocalization.GetString(PlasticLocalization.Name.CheckinProgressMultiThreadNumOfBlocks),
        PlasticLocalization.GetString(PlasticLocalization.Name.CheckinProgressUploadingFiles),
        PlasticLocalization.GetString(PlasticLocalization.Name.CheckinProgressUploadingFileData),
        PlasticLocalization.GetString(PlasticLocalization.Name.CheckinProgressOf),
        PlasticLocalization.GetString(PlasticLocalization.Name.RemainingProgressMessage));

        /// <summary>
        /// May be null; RefreshCheckinViews checks it before use.
        /// </summary>
        readonly PlasticGui.WorkspaceWindow.IPendingChangesUpdater mPendingChangesUpdater;
        readonly IToolLauncher mXMergeLauncher;
        readonly ICheckinConflictsDialog mCheckinConflictsDialog;
        readonly ICheckinView mCheckinView;
        readonly ICheckinProgress mCheckinProgress;
        readonly IProgressControls mProgressControls;
        readonly IGuiMessage mGuiMessage;
        readonly ViewHost mViewHost;
        readonly WorkspaceInfo mWkInfo;
    }
}
