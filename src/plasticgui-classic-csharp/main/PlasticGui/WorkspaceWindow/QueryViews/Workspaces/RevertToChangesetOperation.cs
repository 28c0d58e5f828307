/*
 * Reverts a workspace to a chosen changeset from the GUI. RevertTo reads the repository, current
 * changeset and pending-change paths on a background waiter. If the target is the current
 * changeset, it only offers to undo pending changes; otherwise UndoAndRevert asks for
 * confirmation, undoes any pending changes, and calls Revert. Revert runs a subtractive interval
 * cherry-pick merge and then shows the pending changes view. Status reading, undo and merge go
 * through three nested interfaces, with the nested classes as default implementations, and each
 * step reports progress through IProgressControls and the caller's optional delegates.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Codice.Client.BaseCommands;
using Codice.Client.BaseCommands.Merge;
using Codice.Client.Commands;
using Codice.Client.Common;
using static Codice.Client.Common.GuiMessage;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.Merge;
using PlasticGui.WorkspaceWindow.PendingChanges;

namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    public static class RevertToChangesetOperation
    {
        /// <summary>
        /// Default status source that passes the call straight to GetStatus.ForWorkspace.
        /// </summary>
        public class GetStatusFromWorkspace : IGetStatusForWorkspace
        {
            public WorkspaceStatusResult GetStatusForWorkspace(
                WorkspaceInfo wkInfo, WorkspaceStatusOptions options, MovedMatchingOptions matchingOptions)
            {
                return GetStatus.ForWorkspace(wkInfo, options, matchingOptions);
            }
        }

        /// <summary>
        /// Default undo step that forwards to UndoCheckoutOperation.UndoPaths.
        /// </summary>
        public class UndoCheckout : IUndoCheckoutOperation
        {
            public void UndoPaths(List<string> paths, PlasticNotifier plasticNotifier)
            {
                UndoCheckoutOperation.UndoPaths(paths, plasticNotifier);
            }
        }

        public class RevertToChangesetMergeController : IRevertToChangesetMergeController
        {
            /// <summary>
            /// Merges from the current changeset to the target as a non-incoming
            /// IntervalCherrypickSubtractiveMerge, so the result is applied as local changes in the
            /// workspace.
            /// </summary>
            public void ProcessRevert(WorkspaceInfo wkInfo,
                RepositorySpec repSpec,
                ChangesetInfo currentChangesetInfo,
                ChangesetInfo targetChangesetInfo,
                PlasticNotifier plasticNotifier)
            {
                MergeController mergeController = new MergeController(
                    wkInfo, repSpec,
                    currentChangesetInfo, targetChangesetInfo,
                    EnumMergeType.IntervalCherrypickSubtractiveMerge,
                    isIncomingMerge: false, plasticNotifier);

                // With pending changes still in the workspace, this returns without merging and
                // without an exception, so Revert goes on to run its success steps; the RevertTo
                // flow undoes pending changes before reaching here.
                if (mergeController.HasPendingChangesInWorkspace())
                    return;

                mergeController.CalculateMerge(true, false, null, null, null);

                // ProcessMerges adds per-item failures to this list. They are then joined into one
                // exception, one "path: error" line each (two failures give two lines), so
                // Revert's waiter displays them together.
                List<ItemError> errors = new List<ItemError>();

                mergeController.ProcessMerges(
                    new List<string>(),
                    MergeContributorType.Revert,
                    toolLauncher: null,
                    errors: errors);

                if (errors.Count > 0)
                    throw new Exception(string.Join(Environment.NewLine,
                        errors.Select(error => error.Path + ": " + error.Error)));
            }
        }

        /// <summary>
        /// Entry point. The three Action delegates and pendingChangesUpdater may be null and are
        /// checked before use; switcher, guiMessage and the three operation interfaces are used
        /// without checks.
        /// </summary>
        public static void RevertTo(
            WorkspaceInfo wkInfo,
            IViewSwitcher switcher,
            IWorkspaceWindow workspaceWindow,
            IProgressControls progressControls,
            IGetStatusForWorkspace getStatusFromWorkspace,
            IUndoCheckoutOperation undoCheckoutOperation,
            IRevertToChangesetMergeController revertToChangesetMergeController,
            IGuiMessage guiMessage,
            ChangesetInfo targetChangesetInfo,
            IPendingChangesUpdater pendingChangesUpdater,
            Action beforeStartingOperationDelegate,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            // One notifier is shared by the undo and merge steps, and its Log is polled to show
            // progress text while they run.
            PlasticNotifier plasticNotifier = new PlasticNotifier();

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.LoadingPendingChanges));

            // These are filled by the background delegate and read by the completion delegate.
            // They hold usable values only when waiter.Exception is null.
            RepositorySpec repSpec = null;
            ChangesetInfo currentChangesetInfo = null;
            List<string> paths = new List<string>();

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    repSpec = Plastic.API.GetRepositorySpec(wkInfo);

                    // The workspace's current changeset id is turned into a ChangesetInfo so its
                    // id can be compared with the target's.
                    long changeset = Plastic.API.GetCurrentChangesetOnWorkspace(wkInfo);
                    currentChangesetInfo = Plastic.API.GetChangesetInfoFromId(repSpec, changeset);

                    WorkspaceStatusResult status = getStatusFromWorkspace.GetStatusForWorkspace(
                        wkInfo,
                        GetStatus.DefaultOptions(),
                        PendingChangesOptions.GetMovedMatchingOptions());

                    // Only the paths are kept: their count drives the undo prompt and the list is
                    // handed to UndoPaths.
                    paths = status.Changes.Select(x => x.Path).ToList();
                },
                delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Reverting to the changeset the workspace is already on has nothing to merge,
                    // so only pending changes are offered for undo; with none, nothing happens and
                    // no prompt is shown.
                    if (currentChangesetInfo.ChangesetId == targetChangesetInfo.ChangesetId)
                    {
                        if (!HasPendingChanges(paths))
                            return;

                        if (!AskForUndoConfirmation(paths.Count, guiMessage))
                            return;

                        Undo(
                            paths,
                            plasticNotifier,
                            undoCheckoutOperation,
                            progressControls,
                            beforeStartingOperationDelegate,
                            endOperationDelegate,
                            successOperationDelegate);
                        return;
                    }

                    UndoAndRevert(paths,
                        repSpec,
                        currentChangesetInfo,
                        targetChangesetInfo,
                        plasticNotifier,
                        progressControls,
                        wkInfo,
                        switcher,
                        workspaceWindow,
                        undoCheckoutOperation,
                        revertToChangesetMergeController,
                        guiMessage,
                        pendingChangesUpdater,
                        beforeStartingOperationDelegate,
                        endOperationDelegate,
                        successOperationDelegate);
                });
        }

        /// <summary>
        /// Undoes the given paths on a background waiter. beforeStartingOperationDelegate runs
        /// first, endOperationDelegate runs once the work ends whether it failed or not, and
        /// successOperationDelegate runs only when no exception was raised.
        /// </summary>
        static void Undo(
            List<string> paths,
            PlasticNotifier plasticNotifier,
            IUndoCheckoutOperation undoCheckoutOperation,
            IProgressControls progressControls,
            Action beforeStartingOperationDelegate,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoingPendingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    undoCheckoutOperation.UndoPaths(paths, plasticNotifier);
                },
                /*afterOperationDelegate*/delegate
                {
                    progressControls.HideProgress();

                    // The end delegate runs before the exception check, so it pairs with the
                    // before delegate on both outcomes.
                    if (endOperationDelegate != null)
                        endOperationDelegate();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }


                    if (successOperationDelegate != null)
                        successOperationDelegate();
                },
                /*pollingStepDelegate*/delegate
                {
                    progressControls.ShowProgress(plasticNotifier.Log);
                });
        }

        /// <summary>
        /// Asks to confirm the revert first and, only if there are pending changes, to confirm
        /// undoing them; declining either prompt stops with no changes made. This undo phase does
        /// not call the before or end delegates, because Revert calls them around the merge alone.
        /// </summary>
        static void UndoAndRevert(
            List<string> paths,
            RepositorySpec repSpec,
            ChangesetInfo currentChangesetInfo,
            ChangesetInfo targetChangesetInfo,
            PlasticNotifier plasticNotifier,
            IProgressControls progressControls,
            WorkspaceInfo wkInfo,
            IViewSwitcher switcher,
            IWorkspaceWindow workspaceWindow,
            IUndoCheckoutOperation undoCheckoutOperation,
            IRevertToChangesetMergeController revertToChangesetMergeController,
            IGuiMessage guiMessage,
            IPendingChangesUpdater pendingChangesUpdater,
            Action beforeStartingOperationDelegate,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            bool bConfirmation = guiMessage.ShowQuestion(
                 PlasticLocalization.GetString(PlasticLocalization.Name.ConfirmRevertToChangesetTitle),
                 PlasticLocalization.GetString(PlasticLocalization.Name.RevertToChangesetWarning),
                 PlasticLocalization.GetString(PlasticLocalization.Name.YesButton));

            if (!bConfirmation)
                return;

            // With a clean workspace there is nothing to undo, so the merge starts at once without
            // a second prompt.
            if (!HasPendingChanges(paths))
            {
                Revert(
                    repSpec,
                    currentChangesetInfo,
                    targetChangesetInfo,
                    plasticNotifier,
                    progressControls,
                    wkInfo,
                    switcher,
                    workspaceWindow,
                    revertToChangesetMergeController,
                    pendingChangesUpdater,
                    beforeStartingOperationDelegate,
                    endOperationDelegate,
                    successOperationDelegate);

                return;
            }

            if (!AskForUndoConfirmation(paths.Count, guiMessage))
                return;

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoingPendingChanges));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    undoCheckoutOperation.UndoPaths(paths, plasticNotifier);
                },
                delegate
                {
                    progressControls.HideProgress();

                    // If undoing fails, the revert is not attempted, and neither the before nor
                    // the end delegate has run.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Revert starts from the completion delegate, so the merge begins only after
                    // every pending change has been undone.
                    Revert(
                        repSpec,
                        currentChangesetInfo,
                        targetChangesetInfo,
                        plasticNotifier,
                        progressControls,
                        wkInfo,
                        switcher,
                        workspaceWindow,
                        revertToChangesetMergeController,
                        pendingChangesUpdater,
                        beforeStartingOperationDelegate,
                        endOperationDelegate,
                        successOperationDelegate);
                },
                delegate
                {
                    progressControls.ShowProgress(plasticNotifier.Log);
                });
        }

        /// <summary>
        /// Runs the merge through the injected controller on a background waiter, with the same
        /// before, end and success delegate order as Undo.
        /// </summary>
        static void Revert(
            RepositorySpec repSpec,
            ChangesetInfo currentChangesetInfo,
            ChangesetInfo targetChangesetInfo,
            PlasticNotifier plasticNotifier,
            IProgressControls progressControls,
            WorkspaceInfo wkInfo,
            IViewSwitcher switcher,
            IWorkspaceWindow workspaceWindow,
            IRevertToChangesetMergeController revertToChangesetMergeController,
            IPendingChangesUpdater pendingChangesUpdater,
            Action beforeStartingOperationDelegate,
            Action endOperationDelegate,
            Action successOperationDelegate)
        {
            if (beforeStartingOperationDelegate != null)
                beforeStartingOperationDelegate();

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CalculatingMerge));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    revertToChangesetMergeController.ProcessRevert(wkInfo, repSpec,
                        currentChangesetInfo, targetChangesetInfo, plasticNotifier);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (endOperationDelegate != null)
                        endOperationDelegate();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // On success, the caller's delegate runs first, then the pending changes list
                    // is refreshed with the current time, and finally the view switches to pending
                    // changes.
                    if (successOperationDelegate != null)
                        successOperationDelegate();

                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    switcher.ShowPendingChanges();
                },
                /*pollingStepDelegate*/ delegate
                {
                    progressControls.ShowProgress(plasticNotifier.Log);
                });
        }

        /// <summary>
        /// Any path counts as a pending change; an empty list means none.
        /// </summary>
        static bool HasPendingChanges(List<string> paths)
        {
            return paths.Count > 0;
        }

        /// <summary>
        /// One path picks the singular message; any other count, such as 3, picks the plural
        /// message with the count passed as its argument.
        /// </summary>
        static bool AskForUndoConfirmation(int pathsCount, IGuiMessage guiMessage)
        {
            return guiMessage.ShowQuestion(
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequest),
                pathsCount == 1 ?
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequestMessageSingular) :
                    PlasticLocalization.GetString(PlasticLocalization.Name.UndoRequestMessagePlural, 
                        pathsCount),
                PlasticLocalization.GetString(PlasticLocalization.Name.UndoButton));
        }

        /// <summary>
        /// Status reading, undo and merge are reached through these interfaces so RevertTo can be
        /// given implementations other than the nested defaults.
        /// </summary>
        public interface IGetStatusForWorkspace
        {
            WorkspaceStatusResult GetStatusForWorkspace(
                WorkspaceInfo wkInfo, WorkspaceStatusOptions options, MovedMatchingOptions matchingOptions);
        }

        public interface IUndoCheckoutOperation
        {
            void UndoPaths(List<string> paths, PlasticNotifier plasticNotifier);
        }

        public interface IRevertToChangesetMergeController
        {
            void ProcessRevert(WorkspaceInfo wkInfo,
                RepositorySpec repSpec,
                ChangesetInfo currentChangesetInfo,
                ChangesetInfo targetChangesetInfo,
                PlasticNotifier plasticNotifier);
        }
    }
}
