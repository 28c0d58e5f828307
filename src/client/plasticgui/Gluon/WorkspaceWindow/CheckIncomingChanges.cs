/*
 * Checks a workspace for incoming changes and updates a notification bar from the result.
 * ForWorkspace runs the out-of-date calculation through a thread waiter and stores two results in
 * captured flags: whether anything relevant arrived and whether conflicts exist. Then, in the
 * after-operation delegate, it completes the shared ExecutionStatus and either hides the bar or
 * shows it through UpdateNotification. The nested interfaces let callers supply the calculation,
 * the display and the view refresh.
 */
using Codice.CM.Common;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Update.Partial;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.Client.GameUI.Update;

using PlasticGui.WorkspaceWindow;

using GluonGui.WorkspaceWindow.Views;

namespace PlasticGui.Gluon.WorkspaceWindow
{
    public static class CheckIncomingChanges
    {
        public enum Severity
        {
            Info,
            Warning
        }

        public interface ICalculateIncomingChanges
        {
            OutOfDateItems CalculateOutOfDateItems(WorkspaceInfo wkInfo);
        }

        public interface IUpdateIncomingChanges
        {
            void Show(
                WorkspaceInfo wkInfo,
                string infoText,
                string actionText,
                string tooltipText,
                CheckIncomingChanges.Severity severity);

            void Hide(WorkspaceInfo wkInfo);
        }

        public interface IAutoRefreshIncomingChangesView
        {
            void IfVisible(WorkspaceInfo wkInfo);
        }

        /// <summary>
        /// IncomingChangesUpdater.Update calls TrySetRunning on executionStatus before calling
        /// this, and the after-operation delegate calls SetAsCompleted on every path, success or
        /// exception.
        /// </summary>
        public static void ForWorkspace(
            WorkspaceInfo wkInfo,
            ExecutionStatus executionStatus,
            ICalculateIncomingChanges calculateIncomingChanges,
            IUpdateIncomingChanges updateIncomingChanges,
            IAutoRefreshIncomingChangesView autoRefreshIncomingChangesView)
        {
            bool areNewChangesAvailable = false;
            bool areConflictsInvolved = false;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOp*/ delegate
                {
                    OutOfDateItems outOfDateItems =
                        calculateIncomingChanges.CalculateOutOfDateItems(wkInfo);

                    areNewChangesAvailable = AreNewChangesAvailable(outOfDateItems);

                    areConflictsInvolved = outOfDateItems.HasConflicts();
                },
                /*afterOperation*/ delegate
                {
                    // This is called before any branch, so every path below, including the early
                    // returns, has already marked the status completed.
                    executionStatus.SetAsCompleted();

                    if (waiter.Exception != null)
                    {
                        // After a failed calculation the status is flagged and any shown bar is
                        // hidden. IncomingChangesUpdater.Update checks this flag through
                        // IsDisabledBecauseExceptionHappened before it starts another check.
                        executionStatus.DisabledBecauseExceptionHappened();

                        updateIncomingChanges.Hide(wkInfo);
                        return;
                    }

                    autoRefreshIncomingChangesView.IfVisible(wkInfo);

                    if (!areNewChangesAvailable)
                    {
                        updateIncomingChanges.Hide(wkInfo);
                        return;
                    }

                    UpdateNotification(wkInfo, updateIncomingChanges, areConflictsInvolved);
                });
        }

        /// <summary>
        /// Shows the bar with the localized view-button label as its action text. The info text,
        /// tooltip and severity all come from areConflictsInvolved, so conflicts give the conflict
        /// variants and Warning.
        /// </summary>
        public static void UpdateNotification(
            WorkspaceInfo wkInfo,
            IUpdateIncomingChanges updateIncomingChanges,
            bool areConflictsInvolved)
        {
            updateIncomingChanges.Show(
                wkInfo,
                GetInfoText(areConflictsInvolved),
                PlasticLocalization.GetString(PlasticLocalization.Name.ViewButton),
                GetTooltipText(areConflictsInvolved),
                GetSeverity(areConflictsInvolved));
        }

        static CheckIncomingChanges.Severity GetSeverity(bool areConflictsInvolved)
        {
            return areConflictsInvolved ?
                CheckIncomingChanges.Severity.Warning : CheckIncomingChanges.Severity.Info;
        }

        static string GetInfoText(bool areConflictsInvolved)
        {
            PlasticLocalization.Name name = areConflictsInvolved ?
                PlasticLocalization.Name.IncomingChagesNotificationWithConflicts :
                PlasticLocalization.Name.IncomingChagesNotification;

            return PlasticLocalization.GetString(name);
        }

        static string GetTooltipText(bool areConflictsInvolved)
        {
            PlasticLocalization.Name name = areConflictsInvolved ?
                PlasticLocalization.Name.IncomingChagesNotificationTooltipWithConflicts :
                PlasticLocalization.Name.IncomingChagesNotificationTooltip;

            return PlasticLocalization.GetString(name);
        }

        /// <summary>
        /// Conflicts alone count as new changes, so a workspace with conflicts always gets the bar.
        /// Any mount with added, moved or deleted items returns true. Changed items count only if
        /// at least one is not a DiffXlinkChanged. Example: a single mount whose only entry is one
        /// DiffXlinkChanged in Changed returns false, and the bar is hidden.
        /// </summary>
        static bool AreNewChangesAvailable(OutOfDateItems outOfDateItems)
        {
            if (outOfDateItems.HasConflicts())
                return true;

            var outOfDateItemsList =
                outOfDateItems.GetOutOfDateItemsByMountList(PathHelper.GetPathSorter());

            foreach (OutOfDateItemsByMount item in outOfDateItemsList)
            {
                if (item.Added.Count > 0 ||
                    item.Moved.Count > 0 ||
                    item.Deleted.Count > 0)
                    return true;

                foreach (var change in item.Changed)
                {
                    if (change is DiffXlinkChanged)
                        continue;

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Starts from the workspace's own out-of-date options and adds IncludeDependenciesCheckins
        /// with a bitwise OR, so the flag is set whether or not those options already had it.
        /// Errors go into a new list that is not read afterwards.
        /// </summary>
        public class CalculateIncomingChanges : ICalculateIncomingChanges
        {
            OutOfDateItems ICalculateIncomingChanges.CalculateOutOfDateItems(WorkspaceInfo wkInfo)
            {
                OutOfDateCalculator.Options outOfDateCalculatorOptions =
                    GetOutOfDateCalculatorOptions.ForWorkspace(wkInfo);

                outOfDateCalculatorOptions |=
                    OutOfDateCalculator.Options.IncludeDependenciesCheckins;

                return OutOfDateUpdater.CalculateOutOfDateItems(
                    wkInfo,
                    new System.Collections.Generic.List<ErrorMessage>(),
                    outOfDateCalculatorOptions);
            }
        }
    }
}
