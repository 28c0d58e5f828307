/*
 * Front end for the checkin, shelve and undo actions of the pending changes view. It records a
 * feature-use event and hands the call to a CheckinOperation, ShelveOperation or UndoOperation.
 * Each of these is built on first use from the constructor's dependencies and kept for later
 * calls. Checkin, branch checkin and shelve clear the undo operation's all-merge-changes-required
 * error, and undo clears the checkin operation's. As a result, HasAllMergeChangesRequiredError
 * does not report a flag left by the other kind of action.
 */
using System;
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Common.EventTracking;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.MergeRequest;
using PlasticGui.WorkspaceWindow.Update;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public class PendingChangesOperations
    {
        /// <summary>
        /// Only stores the dependencies; no operation object exists until its action is first
        /// requested.
        /// </summary>
        public PendingChangesOperations(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IViewSwitcher switcher,
            IMergeViewLauncher mergeViewLauncher,
            IPendingChangesView pendingChangesView,
            IProgressControls progressControls,
            IUpdateReport updateReport,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IWorkspaceModeNotificationUpdater workspaceModeNotificationUpdater,
            OpenedCodeReviewWindows openedCodeReviewWindows)
        {
            mWkInfo = wkInfo;
            mWorkspaceWindow = workspaceWindow;
            mSwitcher = switcher;
            mMergeViewLauncher = mergeViewLauncher;
            mPendingChangesView = pendingChangesView;
            mProgressControls = progressControls;
            mUpdateReport = updateReport;
            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mOpenedCodeReviewWindows = openedCodeReviewWindows;
            mWorkspaceModeNotificationUpdater = workspaceModeNotificationUpdater;
        }

        /// <summary>
        /// Reuses one CheckinOperation across calls and passes the callbacks through untouched.
        /// </summary>
        public void Checkin(
            List<ChangeInfo> changesToCheckin,
            List<ChangeInfo> dependenciesCandidates,
            string comment,
            TaskToBeLinkedData taskToBeLinkedData,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(mWkInfo),
                "checkin");

            if (mUndoOperation != null)
                mUndoOperation.ClearHasAllMergeChangesRequiredError();

            GetCheckinOperation().Checkin(
                changesToCheckin,
                dependenciesCandidates,
                comment,
                taskToBeLinkedData,
                endOperationDelegate,
                successOperationDelegate);
        }

        /// <summary>
        /// Unlike Checkin, this records no feature-use event before delegating to the shared
        /// CheckinOperation.
        /// </summary>
        public void CheckinChangesToADifferentBranch(
            MoveChangesMode moveChangesMode,
            BranchInfo targetBranch,
            List<ChangeInfo> changesToCheckin,
            List<ChangeInfo> dependenciesCandidates,
            string comment,
            TaskToBeLinkedData taskToBeLinkedData,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            if (mUndoOperation != null)
                mUndoOperation.ClearHasAllMergeChangesRequiredError();

            GetCheckinOperation().CheckinToADifferentBranch(
                moveChangesMode,
                targetBranch,
                changesToCheckin,
                dependenciesCandidates,
                comment,
                taskToBeLinkedData,
                endOperationDelegate,
                successOperationDelegate);
        }

        /// <summary>
        /// Clears only the undo error, so a checkin error that is already set stays in place.
        /// </summary>
        public void Shelve(
            List<ChangeInfo> changesToShelve,
            List<ChangeInfo> dependenciesCandidates,
            string comment,
            Action dontAskAgainUndoLinkClick,
            Action undoEndOperationDelegate,
            Action endOperationDelegate,
            SuccessOperationDelegateForCreatedChangeset successOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(mWkInfo),
                "create shelveset");

            if (mUndoOperation != null)
                mUndoOperation.ClearHasAllMergeChangesRequiredError();

            GetShelveOperation().Shelve(
                changesToShelve,
                dependenciesCandidates,
                comment,
                dontAskAgainUndoLinkClick,
                undoEndOperationDelegate,
                endOperationDelegate,
                successOperationDelegate);
        }

        /// <summary>
        /// The event name depends on bKeepLocalChanges. Clearing the checkin error mirrors what the
        /// checkin and shelve paths do for the undo error.
        /// </summary>
        public void Undo(
            List<ChangeInfo> changesToUndo,
            List<ChangeInfo> dependenciesCandidates,
            int pendingMergeLinksCount,
            bool bKeepLocalChanges,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(mWkInfo),
                bKeepLocalChanges ?
                    "undo checkouts keeping changes" :
                    "undo");

            if (mCheckinOperation != null)
                mCheckinOperation.ClearHasAllMergeChangesRequiredError();

            GetUndoOperation().Undo(
                changesToUndo,
                dependenciesCandidates,
                pendingMergeLinksCount,
                bKeepLocalChanges,
                endOperationDelegate,
                successOperationDelegate);
        }

        /// <summary>
        /// Leaves both merge-changes errors as they are.
        /// </summary>
        public void UndoUnchanged(
            List<ChangeInfo> changesToUndo,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            TrackFeatureUseEvent.For(
                PlasticGui.Plastic.API.GetRepositorySpec(mWkInfo),
                "undo unchanged");

            GetUndoOperation().UndoUnchanged(
                changesToUndo,
                endOperationDelegate,
                successOperationDelegate);
        }

        /// <summary>
        /// Returns true when either existing operation carries the flag. An operation that was
        /// never created counts as false.
        /// </summary>
        public bool HasAllMergeChangesRequiredError()
        {
            if (mCheckinOperation != null && mCheckinOperation.HasAllMergeChangesRequiredError)
                return true;

            return mUndoOperation != null && mUndoOperation.HasAllMergeChangesRequiredError;
        }

        /// <summary>
        /// Built lazily and kept, so any state inside the operation persists for the lifetime of
        /// this object. The checkin operation gets the code review windows but not the incoming,
        /// shelved or mode updaters that undo receives.
        /// </summary>
        CheckinOperation GetCheckinOperation()
        {
            if (mCheckinOperation != null)
                return mCheckinOperation;

            mCheckinOperation = new CheckinOperation(
                mWkInfo, mWorkspaceWindow, mSwitcher, mMergeViewLauncher,
                mPendingChangesView, mProgressControls, mOpenedCodeReviewWindows,
                mPendingChangesUpdater);

            return mCheckinOperation;
        }

        ShelveOperation GetShelveOperation()
        {
            if (mShelveOperation != null)
                return mShelveOperation;

            mShelveOperation = new ShelveOperation(
                mWkInfo, mWorkspaceWindow, mSwitcher,
                mPendingChangesView, mProgressControls,
                mPendingChangesUpdater);

            return mShelveOperation;
        }

        UndoOperation GetUndoOperation()
        {
            if (mUndoOperation != null)
                return mUndoOperation;

            mUndoOperation = new UndoOperation(
                mWkInfo, mWorkspaceWindow, mSwitcher,
                mPendingChangesView, mProgressControls,
                mMergeViewLauncher, mUpdateReport,
                mPendingChangesUpdater,
                mIncomingChangesUpdater,
                mShelvedChangesUpdater,
                mWorkspaceModeNotificationUpdater);

            return mUndoOperation;
        }

        /// <summary>
        /// Null until first use. The error-clearing code tests these fields directly, so it never
        /// forces an operation to be created.
        /// </summary>
        CheckinOperation mCheckinOperation;
        ShelveOperation mShelveOperation;
        UndoOperation mUndoOperation;

        readonly IPendingChangesUpdater mPendingChangesUpdater;
        readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        readonly IWorkspaceModeNotificationUpdater mWorkspaceModeNotificationUpdater;
        readonly OpenedCodeReviewWindows mOpenedCodeReviewWindows;
        readonly IUpdateReport mUpdateReport;
        readonly IProgressControls mProgressControls;
        readonly IPendingChangesView mPendingChangesView;
        readonly IMergeViewLauncher mMergeViewLauncher;
        readonly IViewSwitcher mSwitcher;
        readonly IWorkspaceWindow mWorkspaceWindow;
        readonly WorkspaceInfo mWkInfo;
    }
}
