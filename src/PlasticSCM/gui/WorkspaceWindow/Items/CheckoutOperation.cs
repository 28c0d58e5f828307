/*
 * Checks out workspace items and refreshes the GUI views that show them, either directly or after
 * making sure a lock rule covers the file. Checkout is the plain path. AddLockRuleAndCheckout
 * first asks, on the waiter's thread operation, whether the file is already lockable. If it is, it
 * calls Checkout; if not, it runs a dry run and hands off to DoAddLockRuleAndCheckout, which asks
 * the dialog for rule data and then adds the rule and checks out in one thread operation. Each
 * step shows progress before starting its work, hides it once the work ends, and stops at the
 * first exception.
 */
using System;
using System.Collections.Generic;

using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.Items.LockRules;


namespace PlasticGui.WorkspaceWindow.Items
{
    public static class CheckoutOperation
    {
        public static void Checkout(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            List<string> paths,
            PendingChangesUpdater pendingChangesUpdater,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater,
            Action endOperationDelegate,
            WorkspaceInfo wkInfo)
        {
            // An empty selection returns before any tracking, progress display or server call
            // happens.
            if (paths.Count == 0)
                return;

            // The feature use is recorded once per call, before the checkout runs, so it is
            // counted even if the checkout later throws.
            TrackFeatureUseEvent.For(
                Plastic.API.GetRepositorySpec(wkInfo),
                "checkout");

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CheckoutProgress));

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // The selection is copied to an array at run time, so the list must not be
                    // changed by the caller while the operation is in flight.
                    Plastic.API.Checkout(wkInfo, paths.ToArray(), Codice.Client.Commands.CheckoutModifiers.ProcessSymlinks);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // On failure the error is shown and nothing is refreshed; endOperationDelegate
                    // is also skipped, so callers cannot rely on it running after an error.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The three updaters and itemsView are optional; a null one is simply not
                    // refreshed, while window is always used and must be non-null.
                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(DateTime.Now);

                    if (itemsView != null)
                        itemsView.RefreshAndSelect(paths);

                    // The branch explorer, history and locks views are refreshed on every
                    // successful checkout, whichever view started it.
                    window.RefreshView(ViewType.BranchExplorerView);
                    window.RefreshView(ViewType.HistoryView);
                    window.RefreshView(ViewType.LocksView);

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                });
        }

        public static void AddLockRuleAndCheckout(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            IGetLockRuleDataDialog dialog,
            GuiMessage.IGuiMessage guiMessage,
            string fullPath,
            PendingChangesUpdater pendingChangesUpdater,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater)
        {
            // A null or empty path makes the call a no-op, before any progress is shown.
            if (string.IsNullOrEmpty(fullPath))
                return;

            // The lock checks work on the repository path, so the local path is converted relative
            // to the workspace root; fullPath is kept for the checkout itself.
            string serverPath = WorkspacePath.ClientToCM(fullPath, wkInfo.ClientPath);

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CheckingLockRulesProgress));

            RepositorySpec repSpec = Plastic.API.GetRepositorySpec(wkInfo);

            // These locals are written inside the thread operation and read in the after-operation
            // delegate; the Failure default stands if the dry run is never reached.
            bool isLockable = false;
            CheckAddLockRule.DryRunResult dryRunResult = CheckAddLockRule.DryRunResult.Failure;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                /*threadOperationDelegate*/
                delegate
                {
                    isLockable = CheckAddLockRule.IsFileLockable(repSpec, serverPath);

                    // An already lockable file needs no new rule, so the dry run is skipped and
                    // dryRunResult keeps its Failure default.
                    if (isLockable)
                        return;

                    dryRunResult = CheckAddLockRule.TryExecuteDryRun(repSpec);
                },
                /*afterOperationDelegate*/
                delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (isLockable)
                    {
                        // Delegates to the plain checkout, which shows its own progress and
                        // records a "checkout" event; no end delegate is passed.
                        Checkout(
                             window,
                             itemsView,
                             progressControls,
                             new List<string> { fullPath },
                             pendingChangesUpdater,
                             incomingChangesUpdater,
                             shelvedChangesUpdater,
                             null,
                             wkInfo);
                        return;
                    }

                    // Any dry-run outcome other than Success is reported through guiMessage, and
                    // neither the rule nor the checkout is attempted.
                    if (dryRunResult != CheckAddLockRule.DryRunResult.Success)
                    {
                        CheckAddLockRule.ShowError(dryRunResult, repSpec, guiMessage);
                        return;
                    }

                    // User has the permission, we can add the lock-rule and checkout
                    DoAddLockRuleAndCheckout(
                        wkInfo,
                        window,
                        itemsView,
                        progressControls,
                        dialog,
                        repSpec,
                        serverPath,
                        fullPath,
                        pendingChangesUpdater,
                        incomingChangesUpdater,
                        shelvedChangesUpdater);
                });
        }

        /// <summary>
        /// Runs from the caller's after-operation delegate once the dry run has succeeded, so the
        /// dialog opens before any new progress is shown.
        /// </summary>
        static void DoAddLockRuleAndCheckout(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            IProgressControls progressControls,
            IGetLockRuleDataDialog dialog,
            RepositorySpec repSpec,
            string serverPath,
            string fullPath,
            PendingChangesUpdater pendingChangesUpdater,
            IncomingChangesUpdater incomingChangesUpdater,
            ShelvedChangesUpdater shelvedChangesUpdater)
        {
            LockRuleData lockRuleData = dialog.GetLockRuleData(serverPath);

            // When the dialog's Result is false, nothing is added or checked out and no progress
            // is shown.
            if (!lockRuleData.Result)
                return;

            var paths = new List<string> { fullPath };

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.CheckoutProgress));

            TrackFeatureUseEvent.For(
                repSpec,
                "lock and checkout");

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();

            waiter.Execute(
                /*threadOperationDelegate*/
                delegate
                {
                    // Both calls share one thread operation: if adding the rule throws, the
                    // checkout is never attempted and the error is displayed below.
                    Plastic.API.AddLockRule(repSpec, lockRuleData.Rule, false);
                    Plastic.API.Checkout(wkInfo, paths.ToArray(), Codice.Client.Commands.CheckoutModifiers.ProcessSymlinks);
                },
                /*afterOperationDelegate*/
                delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    if (shelvedChangesUpdater != null)
                        shelvedChangesUpdater.Update(DateTime.Now);

                    // Unlike Checkout, itemsView is used without a null check here, so callers
                    // that reach this path must supply one; only the branch explorer view is
                    // refreshed afterwards.
                    itemsView.RefreshAndSelect(paths);
                    window.RefreshView(ViewType.BranchExplorerView);
                });
        }
    }
}
