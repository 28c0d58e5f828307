/*
 * Switches the workspace to a branch, changeset or label and then refreshes the GUI to match. Each
 * public switch method returns at once if another operation is running, opens a progress display
 * and hands two delegates to a thread waiter. The work delegate fetches repository info, lets
 * AllowSwitch settle what happens to pending changes, runs the switch and computes the new working
 * object info. The completion delegate closes progress, reports any exception and, when the switch
 * went ahead, calls FinishSwitchOperation to show the report, reapply a shelve and refresh the
 * chosen views. The field mUpdateResult carries the switch result from the work delegate to the
 * completion delegate.
 */
using System;
using System.Collections;

using Codice;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui;
using PlasticGui.WorkspaceWindow;
using PlasticGui.WorkspaceWindow.Merge;

namespace PlasticGui.WorkspaceWindow.Update
{
    public class SwitchController
    {
        /// <summary>
        /// Each Allow* method gets a questioner from this builder, with a title and explanation
        /// that fit the switch target; AllowSwitch or WarnAboutPendingChanges use it to ask whether
        /// to go on despite pending changes.
        /// </summary>
        public interface IContinueWithPendingChangesQuestionerBuilder
        {
            IContinueWithPendingChangesQuestioner Get(string title, string explanation);
        }

        /// <summary>
        /// The values are bit flags that can be combined, and FinishSwitchOperation tests each one
        /// with HasFlag: All is 1|2|4 = 7. WorkspaceObjectViews | BranchesListPopup = 5 refreshes
        /// the working object views and the branches popup but not the items view, and None
        /// refreshes no view.
        /// </summary>
        [Flags]
        public enum RefreshOptions
        {
            None = 0,
            WorkspaceObjectViews = 1 << 0,
            ItemsView = 1 << 1,
            BranchesListPopup = 1 << 2,
            All = WorkspaceObjectViews | ItemsView | BranchesListPopup
        }

        /// <summary>
        /// The shelve questioner builder, the apply-shelve questioner builder and the three
        /// updaters are each checked for null before use, so callers may pass null for them. The
        /// other dependencies are used or passed on without a check.
        /// </summary>
        public SwitchController(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow workspaceWindow,
            IUpdateReport updateReport,
            IApplyShelveReport applyShelveReport,
            IContinueWithPendingChangesQuestionerBuilder pendingChangesQuestionerBuilder,
            IShelvePendingChangesQuestionerBuilder shelvePendingChangesQuestionerBuilder,
            IApplyShelveWithConflictsQuestionerBuilder applyShelveWithConflictsQuestionerBuilder,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            IShelvedChangesUpdater shelvedChangesUpdater,
            IMergeViewLauncher mergeViewLauncher,
            SwitchAndShelve.IEnableSwitchAndShelveFeatureDialog enableSwitchAndShelveFeatureDialog)
        {
            mWkInfo = wkInfo;

            mWorkspaceWindow = workspaceWindow;
            mUpdateReport = updateReport;
            mApplyShelveReport = applyShelveReport;

            mContinueWithPendingChangesQuestionerBuilder = pendingChangesQuestionerBuilder;
            mShelvePendingChangesQuestionerBuilder = shelvePendingChangesQuestionerBuilder;
            mApplyShelveWithConflictsQuestionerBuilder = applyShelveWithConflictsQuestionerBuilder;

            mPendingChangesUpdater = pendingChangesUpdater;
            mIncomingChangesUpdater = incomingChangesUpdater;
            mShelvedChangesUpdater = shelvedChangesUpdater;
            mMergeViewLauncher = mergeViewLauncher;
            mEnableSwitchAndShelveFeatureDialog = enableSwitchAndShelveFeatureDialog;
        }

        /// <summary>
        /// Same as the overload below, with every view refreshed after the switch.
        /// </summary>
        public void SwitchToBranch(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            SwitchToBranch(
                repSpec,
                branchInfo,
                beforeStartingOperationDelegate,
                endOperationDelegate,
                RefreshOptions.All);
        }

        public void SwitchToBranch(
            RepositorySpec repSpec,
            BranchInfo branchInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate,
            RefreshOptions refreshOptions)
        {
            // If an operation is already running, nothing happens: beforeStartingOperationDelegate
            // is not called and no progress is shown.
            if (mWorkspaceWindow.CheckOperationInProgress())
                return;

            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            // The same notifier goes to the progress display and to the pending-changes check and
            // switch calls, so progress they report can reach the window.
            UpdateNotifier notifier = new UpdateNotifier();

            mWorkspaceWindow.ShowUpdateProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.SwitchingToBranch,
                    branchInfo.BranchName),
                notifier);

            // The work delegate writes these locals and the completion delegate reads them; they
            // stay null if the switch is declined or the work throws.
            WorkingObjectInfo workingObjectInfo = null;
            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult = null;
            RepositoryInfo repInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // The branch is saved as recent before the pending-changes check, so it is
                    // recorded even when the user later declines the switch.
                    SaveRecentBranch(mWkInfo, branchInfo);

                    repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                    // genUpdateReport is true only when the caller passed endOperationDelegate,
                    // which receives the updated items at the end.
                    pendingChangesBeforeSwitchResult =
                        RunSwitchToBranch(repSpec, repInfo, branchInfo, notifier,
                            endOperationDelegate != null);

                    // Null means the pending-changes check refused the switch, so the working
                    // object info is not computed.
                    if (pendingChangesBeforeSwitchResult == null)
                        return;

                    workingObjectInfo = WorkingObjectInfo.Calculate(mWkInfo);
                },
                delegate
                {
                    // Progress is closed and incoming changes are refreshed before the result is
                    // inspected, so both happen on success, refusal and failure alike.
                    mWorkspaceWindow.EndUpdateProgress();

                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    // A PendingChangesException thrown by AllowSwitch for the Interrupt action
                    // arrives here too; no other view is refreshed in that case.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // When the switch was declined, only the shelved changes view is refreshed,
                    // and endOperationDelegate is not called.
                    if (pendingChangesBeforeSwitchResult == null)
                    {
                        if (mShelvedChangesUpdater != null)
                            mShelvedChangesUpdater.Update(DateTime.Now);
                        return;
                    }

                    FinishSwitchOperation(
                        repInfo,
                        workingObjectInfo,
                        pendingChangesBeforeSwitchResult,
                        notifier,
                        refreshOptions);

                    // mUpdateResult was set by RunSwitchToBranch in the work delegate, because a
                    // non-null pendingChangesBeforeSwitchResult means the switch call ran.
                    if (endOperationDelegate != null)
                        endOperationDelegate(mUpdateResult.GetUpdatedItems());
                });
        }

        /// <summary>
        /// Same as the overload below, with every view refreshed after the switch.
        /// </summary>
        public void SwitchToChangeset(
            RepositorySpec repSpec,
            ChangesetInfo changesetInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            SwitchToChangeset(
                repSpec,
                changesetInfo,
                beforeStartingOperationDelegate,
                endOperationDelegate,
                RefreshOptions.All);
        }

        /// <summary>
        /// Same flow as SwitchToBranch, except that nothing is saved as a recent branch.
        /// </summary>
        public void SwitchToChangeset(
            RepositorySpec repSpec,
            ChangesetInfo changesetInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate,
            RefreshOptions refreshOptions)
        {
            if (mWorkspaceWindow.CheckOperationInProgress())
                return;

            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            UpdateNotifier notifier = new UpdateNotifier();

            mWorkspaceWindow.ShowUpdateProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.SwitchingToChangeset,
                    changesetInfo.ChangesetId),
                notifier);

            WorkingObjectInfo workingObjectInfo = null;
            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult = null;
            RepositoryInfo repInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    // This repository info is kept for FinishSwitchOperation, which needs it to
                    // reapply a shelve after the switch.
                    repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                    pendingChangesBeforeSwitchResult =
                        RunSwitchToChangeset(repSpec, changesetInfo, notifier,
                            endOperationDelegate != null);

                    if (pendingChangesBeforeSwitchResult == null)
                        return;

                    workingObjectInfo = WorkingObjectInfo.Calculate(mWkInfo);
                },
                delegate
                {
                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    mWorkspaceWindow.EndUpdateProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (pendingChangesBeforeSwitchResult == null)
                    {
                        if (mShelvedChangesUpdater != null)
                            mShelvedChangesUpdater.Update(DateTime.Now);
                        return;
                    }

                    FinishSwitchOperation(
                        repInfo,
                        workingObjectInfo,
                        pendingChangesBeforeSwitchResult,
                        notifier,
                        refreshOptions);

                    if (endOperationDelegate != null)
                        endOperationDelegate(mUpdateResult.GetUpdatedItems());
                });
        }

        /// <summary>
        /// Same as the overload below, with every view refreshed after the switch.
        /// </summary>
        public void SwitchToLabel(
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate)
        {
            SwitchToLabel(
                repSpec,
                labelInfo,
                beforeStartingOperationDelegate,
                endOperationDelegate,
                RefreshOptions.All);
        }

        /// <summary>
        /// Same flow as SwitchToChangeset, but the user must first confirm in a dialog.
        /// </summary>
        public void SwitchToLabel(
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            Action beforeStartingOperationDelegate,
            EndOperationDelegateForUpdatedItems endOperationDelegate,
            RefreshOptions refreshOptions)
        {
            // The confirmation comes before the in-progress check, so a user who confirms while
            // another operation runs still gets no switch.
            if (!ConfirmSwitch(
                    PlasticLocalization.Name.SwitchToLabelTitle,
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.SwitchToLabelConfirmation)))
            {
                return;
            }

            if (mWorkspaceWindow.CheckOperationInProgress())
                return;

            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            UpdateNotifier notifier = new UpdateNotifier();

            mWorkspaceWindow.ShowUpdateProgress(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.SwitchingToLabel,
                    labelInfo.Name),
                notifier);

            WorkingObjectInfo workingObjectInfo = null;
            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult = null;
            RepositoryInfo repInfo = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    repInfo = Plastic.API.GetRepositoryInfo(repSpec);

                    pendingChangesBeforeSwitchResult =
                        RunSwitchToLabel(repSpec, labelInfo, notifier,
                            endOperationDelegate != null);

                    if (pendingChangesBeforeSwitchResult == null)
                        return;

                    workingObjectInfo = WorkingObjectInfo.Calculate(mWkInfo);
                },
                delegate
                {
                    if (mIncomingChangesUpdater != null)
                        mIncomingChangesUpdater.Update(DateTime.Now);

                    mWorkspaceWindow.EndUpdateProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (pendingChangesBeforeSwitchResult == null)
                    {
                        if (mShelvedChangesUpdater != null)
                            mShelvedChangesUpdater.Update(DateTime.Now);
                        return;
                    }

                    FinishSwitchOperation(
                        repInfo,
                        workingObjectInfo,
                        pendingChangesBeforeSwitchResult,
                        notifier,
                        refreshOptions);

                    if (endOperationDelegate != null)
                        endOperationDelegate(mUpdateResult.GetUpdatedItems());
                });
        }

        /// <summary>
        /// Returns null when the pending-changes check refuses the switch. Otherwise it runs the
        /// switch, storing the result in mUpdateResult, and returns the pending-changes decision
        /// that FinishSwitchOperation later uses to reapply a shelve.
        /// </summary>
        private PendingChangesBeforeSwitchResult RunSwitchToBranch(
            RepositorySpec repSpec,
            RepositoryInfo repInfo,
            BranchInfo branchInfo,
            UpdateNotifier notifier,
            bool genUpdateReport)
        {
            // Cleared first so that a refused switch leaves no result from an earlier operation
            // for HasUpdateResult or the completion delegate to read.
            mUpdateResult = null;

            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult =
                AllowSwitchToBranch(mWkInfo, repInfo, branchInfo, notifier); 
            if (!pendingChangesBeforeSwitchResult.IsOperationAllowed)
                return null;

            mUpdateResult =
                Plastic.API.SwitchToBranch(
                    mWkInfo, repSpec, branchInfo, notifier, genUpdateReport);

            return pendingChangesBeforeSwitchResult;
        }

        private PendingChangesBeforeSwitchResult AllowSwitchToBranch(
            WorkspaceInfo wkInfo,
            RepositoryInfo repInfo,
            BranchInfo brInfo,
            UpdateNotifier notifier)
        {
            // The explanation fills the generic switch explanation with the label of the branch
            // menu item.
            string switchToText = PlasticLocalization.GetString(
                PlasticLocalization.Name.SwitchToBranchTitle);
            string explanationText = string.Format(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.SwitchToExplanation),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.BranchMenuItemSwitchToBranch));

            IContinueWithPendingChangesQuestioner continueQuestioner =
                mContinueWithPendingChangesQuestionerBuilder.Get(
                    switchToText, explanationText);

            // Without a shelve questioner builder the shelve questioner is null, and AllowSwitch
            // then falls back to the plain continue question for the shelve actions.
            IShelvePendingChangesQuestioner shelveQuestioner = mShelvePendingChangesQuestionerBuilder == null
                ? null
                : mShelvePendingChangesQuestionerBuilder.Get();

            SwitchToSelectorEntry selectorEntry =
                new SwitchToBranchSelectorEntry(repInfo, brInfo.Name);

            // The short branch name is the destination name that AllowSwitch passes on to the
            // shelve step.
            return AllowSwitch(
                wkInfo,
                selectorEntry,
                GetShorten.BranchNameFromString(brInfo.Name),
                continueQuestioner,
                shelveQuestioner,
                notifier);
        }

        /// <summary>
        /// Same steps as RunSwitchToBranch; the changeset's branch is looked up from its BranchId,
        /// because both the pending-changes check and the switch call need it.
        /// </summary>
        private PendingChangesBeforeSwitchResult RunSwitchToChangeset(
            RepositorySpec repSpec,
            ChangesetInfo changesetInfo,
            UpdateNotifier notifier,
            bool genUpdateReport)
        {
            mUpdateResult = null;

            BranchInfo brInfo = BranchInfoCache.GetBranch(repSpec, changesetInfo.BranchId);

            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult =
                AllowSwitchToChangeset(mWkInfo, repSpec, brInfo, changesetInfo, notifier);
            if (!pendingChangesBeforeSwitchResult.IsOperationAllowed)
                return null;

            mUpdateResult =
                Plastic.API.SwitchToChangeset(
                    mWkInfo, repSpec, brInfo, changesetInfo, notifier, genUpdateReport);

            return pendingChangesBeforeSwitchResult;
        }

        private PendingChangesBeforeSwitchResult AllowSwitchToChangeset(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            BranchInfo brInfo,
            ChangesetInfo csInfo,
            UpdateNotifier notifier)
        {
            string switchToText = PlasticLocalization.GetString(
                PlasticLocalization.Name.SwitchToChangesetTitle);
            string explanationText = string.Format(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.SwitchToExplanation),
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.ChangesetMenuItemSwitchToChangeset));

            IContinueWithPendingChangesQuestioner continueQuestioner =
                mContinueWithPendingChangesQuestionerBuilder.Get(
                    switchToText, explanationText);

            IShelvePendingChangesQuestioner shelveQuestioner = mShelvePendingChangesQuestionerBuilder == null
                ? null
                : mShelvePendingChangesQuestionerBuilder.Get();

            // This method receives only the repository spec, so it fetches the repository info
            // that the selector entry needs.
            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

            SwitchToSelectorEntry selectorEntry =
                new SwitchToChangesetSelectorEntry(
                    repInfo, brInfo.Name, csInfo.ChangesetId.ToString());

            // The changeset destination name is its id with a "cs:" prefix; changeset 42 gives
            // "cs:42".
            return AllowSwitch(
                wkInfo,
                selectorEntry,
                "cs:" + csInfo.ChangesetId.ToString(),
                continueQuestioner,
                shelveQuestioner,
                notifier);
        }

        /// <summary>
        /// Same steps as RunSwitchToBranch, applied to a label.
        /// </summary>
        private PendingChangesBeforeSwitchResult RunSwitchToLabel(
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            UpdateNotifier notifier,
            bool genUpdateReport)
        {
            mUpdateResult = null;

            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult =
                AllowSwitchToLabel(mWkInfo, repSpec, labelInfo, notifier);
            if (!pendingChangesBeforeSwitchResult.IsOperationAllowed)
                return null;

            mUpdateResult =
                Plastic.API.SwitchToLabel(
                    mWkInfo, repSpec, labelInfo, notifier, genUpdateReport);

            return pendingChangesBeforeSwitchResult;
        }

        private PendingChangesBeforeSwitchResult AllowSwitchToLabel(
            WorkspaceInfo wkInfo,
            RepositorySpec repSpec,
            MarkerInfo labelInfo,
            UpdateNotifier notifier)
        {
            string switchToText = PlasticLocalization.GetString(
                PlasticLocalization.Name.SwitchToLabelTitle);
            // Unlike the branch and changeset cases, the label explanation is a fixed string with
            // nothing formatted into it.
            string explanationText = PlasticLocalization.GetString(
                PlasticLocalization.Name.SwitchToLabelExplanation);

            IContinueWithPendingChangesQuestioner continueQuestioner =
                mContinueWithPendingChangesQuestionerBuilder.Get(
                    switchToText, explanationText);

            IShelvePendingChangesQuestioner shelveQuestioner = mShelvePendingChangesQuestionerBuilder == null
                ? null
                : mShelvePendingChangesQuestionerBuilder.Get();

            RepositoryInfo repInfo = Plastic.API.GetRepositoryInfo(repSpec);

            SwitchToSelectorEntry selectorEntry =
                new SwitchToLabelSelectorEntry(repInfo, labelInfo.Name);

            return AllowSwitch(
                wkInfo,
                selectorEntry,
                labelInfo.Name,
                continueQuestioner,
                shelveQuestioner,
                notifier);
        }

        /// <summary>
        /// Asks the API what to do with pending changes when moving to newSelectorEntry and turns
        /// that answer into a result. The answer is "allowed", "not allowed" or a thrown exception,
        /// possibly after asking the user.
        /// </summary>
        private PendingChangesBeforeSwitchResult AllowSwitch(
            WorkspaceInfo wkInfo,
            SwitchToSelectorEntry newSelectorEntry,
            string dstObjectName,
            IContinueWithPendingChangesQuestioner continueQuestioner,
            IShelvePendingChangesQuestioner shelveQuestioner,
            ICmdNotifier notifier)
        {
            PendingChangesBeforeSwitchAction.Action switchAction =
                Plastic.API.GetPendingChangesActionBeforeSwitch(
                    wkInfo, newSelectorEntry, notifier);

            switch (switchAction)
            {
                case PendingChangesBeforeSwitchAction.Action.Continue:
                case PendingChangesBeforeSwitchAction.Action.Interrupt:
                case PendingChangesBeforeSwitchAction.Action.AskToContinue:
                    // If the switch-and-shelve feature is to be turned on, the client config is
                    // saved with BringChanges. The method then calls itself, so the
                    // pending-changes action is read again under the new setting.
                    if (SwitchAndShelve.ShouldEnableSwitchAndShelve(mEnableSwitchAndShelveFeatureDialog))
                    {
                        ClientConfigData configData = ClientConfig.Get().GetClientConfigData();

                        configData.SetPendingChangesOnSwitchAction(
                            UserAction.BringChanges);

                        ClientConfig.Get().Save(configData);

                        return AllowSwitch(
                            wkInfo, 
                            newSelectorEntry, 
                            dstObjectName,
                            continueQuestioner,
                            shelveQuestioner,
                            notifier);
                    }

                    if (switchAction == PendingChangesBeforeSwitchAction.Action.Continue)
                        return PendingChangesBeforeSwitchResult.SwitchAllowed;

                    // The exception leaves through the work delegate, and the completion delegate
                    // shows it through ExceptionsHandler.
                    if (switchAction == PendingChangesBeforeSwitchAction.Action.Interrupt)
                        throw new PendingChangesException("CANNOT_SWITCH_WITH_PENDING_CHANGES");

                    // Only AskToContinue gets here, and the user's answer decides the result.
                    return WarnAboutPendingChanges(continueQuestioner);
                case PendingChangesBeforeSwitchAction.Action.ContinueShelve:
                case PendingChangesBeforeSwitchAction.Action.ContinueShelveAndBringChanges:
                    // Without a shelve questioner, both shelve actions become the plain yes/no
                    // continue question.
                    if (shelveQuestioner == null)
                        return WarnAboutPendingChanges(continueQuestioner);

                    return SwitchAndShelve.AskToShelvePendingChanges(
                        wkInfo,
                        dstObjectName,
                        notifier,
                        shelveQuestioner,
                        switchAction);
                // Any action value not listed above fails loudly instead of letting the switch go
                // ahead.
                default:
                    throw new Exception("Unknown PendingChangesBeforeSwitchAction.Action");
            }
        }

        /// <summary>
        /// A yes from the user gives SwitchAllowed; a no gives SwitchNotAllowed.
        /// </summary>
        private static PendingChangesBeforeSwitchResult WarnAboutPendingChanges(
            IContinueWithPendingChangesQuestioner continueQuestioner)
        {
            return continueQuestioner.ContinueWithPendingChanges() ?
                PendingChangesBeforeSwitchResult.SwitchAllowed :
                PendingChangesBeforeSwitchResult.SwitchNotAllowed;
        }

        /// <summary>
        /// After a switch, reapplies the shelveset that holds the pending changes when the user
        /// chose to bring them along. The shelve is not applied if the decision did not bring
        /// changes or if the update result has errors. The questioner is used only when conflicts
        /// are found, so it may be null otherwise.
        /// </summary>
        static void ApplyShelve(
            WorkspaceInfo wkInfo,
            RepositoryInfo repInfo,
            WorkingObjectInfo workingObjectInfo,
            PendingChangesBeforeSwitchResult switchResult,
            ICalculateApplyShelveAfterSwitchOperations calculateApplyShelveOperations,
            IApplyShelveWithConflictsQuestioner applyShelveQuestioner,
            IUpdateResult updateResult)
        {
            if (!switchResult.BringPendingChanges)
                return;

            if (updateResult.HasErrors())
                return;

            IApplyShelveAfterSwitchOperations applyShelveOperations =
                calculateApplyShelveOperations.CalculateApplyShelve(
                    wkInfo, repInfo, switchResult.ShelvesetId);

            if (!applyShelveOperations.HasConflicts)
            {
                applyShelveOperations.ApplyShelve();
                return;
            }

            // workingObjectInfo was computed after the switch, so the branch named in the conflict
            // question is the one the workspace now points at.
            ApplyShelveWithConflictsAction applyShelveAction =
                applyShelveQuestioner.ApplyShelveWithConflicts(
                    workingObjectInfo.BranchInfo.Name, switchResult.ShelvesetId);

            // DoNothing leaves the shelveset unapplied; any other answer applies it despite the
            // conflicts.
            if (applyShelveAction == ApplyShelveWithConflictsAction.DoNothing)
                return;

            applyShelveOperations.ApplyShelve();
        }

        /// <summary>
        /// Runs in the completion delegate after a switch that went ahead. It shows the report,
        /// updates the title and reapplies a shelve if needed. Only then does it refresh the
        /// pending and shelved change lists and the views chosen by refreshOptions, so those see
        /// the workspace after the shelve is applied.
        /// </summary>
        void FinishSwitchOperation(
            RepositoryInfo repInfo, 
            WorkingObjectInfo workingObjectInfo,
            PendingChangesBeforeSwitchResult pendingChangesBeforeSwitchResult,
            ICmdNotifier notifier,
            RefreshOptions refreshOptions)
        {
            // The report is shown only when the switch produced at least one message.
            if (HasUpdateResult())
                ShowUpdateReport(mUpdateResult.GetMessages());

            mWorkspaceWindow.UpdateTitle();

            ApplyShelve(
                mWkInfo,
                repInfo,
                workingObjectInfo,
                pendingChangesBeforeSwitchResult,
                new CalculateApplyShelveAfterSwitchOperations(
                    notifier, mMergeViewLauncher, mApplyShelveReport),
                mApplyShelveWithConflictsQuestionerBuilder == null ? null :
                    mApplyShelveWithConflictsQuestionerBuilder.Get(),
                mUpdateResult);

            if (mPendingChangesUpdater != null)
                mPendingChangesUpdater.Update(DateTime.Now);

            if (mShelvedChangesUpdater != null)
                mShelvedChangesUpdater.Update(DateTime.Now);

            if (HasFlag(refreshOptions, RefreshOptions.WorkspaceObjectViews))
                mWorkspaceWindow.RefreshWorkingObjectViews(workingObjectInfo);

            if (HasFlag(refreshOptions, RefreshOptions.ItemsView))
                mWorkspaceWindow.RefreshView(ViewType.ItemsView);

            if (HasFlag(refreshOptions, RefreshOptions.BranchesListPopup))
                mWorkspaceWindow.RefreshView(ViewType.BranchesListPopup);
        }

        void ShowUpdateReport(IList reportLines)
        {
            mUpdateReport.Show(mWkInfo, reportLines);
        }

        /// <summary>
        /// The title is passed as a localization key and the message is already localized; the
        /// result is true when the user accepts with the Switch button.
        /// </summary>
        bool ConfirmSwitch(PlasticLocalization.Name title, string message)
        {
            return GuiMessage.ShowQuestion(
                PlasticLocalization.GetString(title), message,
                PlasticLocalization.GetString(PlasticLocalization.Name.SwitchButton));
        }

        /// <summary>
        /// False when no switch ran, since mUpdateResult is then null, and also when the switch
        /// reported no messages.
        /// </summary>
        bool HasUpdateResult()
        {
            return mUpdateResult != null && mUpdateResult.GetMessages().Count > 0;
        }

        /// <summary>
        /// The main branch, identified by its well-known GUID, is never stored as recent; other
        /// branches are saved by GUID per workspace id in the GUI config file.
        /// </summary>
        static void SaveRecentBranch(
            WorkspaceInfo wkInfo,
            BranchInfo branchInfo)
        {
            if (branchInfo.GUID == WellKnownGuids.MainBranch)
                return;

            RecentBranchesSettings.SaveRecentBranch(
                PlasticGuiConfig.GetConfigFile(),
                wkInfo.Id,
                branchInfo.GUID);
        }

        /// <summary>
        /// True only when every bit of flag is set in options. With options = 5 and flag ItemsView
        /// = 2, 5 &amp; 2 is 0, not 2, so the result is false.
        /// </summary>
        static bool HasFlag(RefreshOptions options, RefreshOptions flag)
        {
            return (options & flag) == flag;
        }

        /// <summary>
        /// Written by the Run methods in the work delegate and read by FinishSwitchOperation and
        /// the end delegates. It is null until a switch actually runs and is reset at the start of
        /// each Run method.
        /// </summary>
        private IUpdateResult mUpdateResult;

        private readonly IShelvePendingChangesQuestionerBuilder mShelvePendingChangesQuestionerBuilder;
        private readonly IApplyShelveWithConflictsQuestionerBuilder mApplyShelveWithConflictsQuestionerBuilder;
        private readonly SwitchAndShelve.IEnableSwitchAndShelveFeatureDialog mEnableSwitchAndShelveFeatureDialog;
        private readonly IContinueWithPendingChangesQuestionerBuilder mContinueWithPendingChangesQuestionerBuilder;
        private readonly IPendingChangesUpdater mPendingChangesUpdater;
        private readonly IIncomingChangesUpdater mIncomingChangesUpdater;
        private readonly IShelvedChangesUpdater mShelvedChangesUpdater;
        private readonly IMergeViewLauncher mMergeViewLauncher;
        private readonly IUpdateReport mUpdateReport;
        private readonly IApplyShelveReport mApplyShelveReport;
        private readonly IWorkspaceWindow mWorkspaceWindow;
        private readonly WorkspaceInfo mWkInfo;
    }
}
