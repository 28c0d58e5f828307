// Stand-in for PendingChangesBeforeSwitchAction of the client core (Codice.Client.Commands): what a switch does with
// the workspace's pending changes (changed or deleted files), following the user's pending-changes-on-switch setting.
using Codice.CM.Common;
using Codice.CM.Common.Selectors;
using Codice.CM.WorkspaceServer;
using Codice.Client.Common;

namespace Codice.Client.Commands
{
    public static class PendingChangesBeforeSwitchAction
    {
        public enum Action
        {
            Continue,
            Interrupt,
            AskToContinue,
            ContinueShelve,
            ContinueShelveAndBringChanges
        }

        public static PendingChangesBeforeSwitchAction.Action CalculateForSwitch(WorkspaceInfo wkInfo, WorkspaceSelector selector, UpdateFlags updateFlags, SetSelectorFlags setSelectorFlags, UserAction pendingChangesOnSwitch, IShelvePendingChangesQuestioner questioner, ICmdNotifier notifier)
        {
            return CalculateForPartialSwitch(wkInfo, pendingChangesOnSwitch, questioner, notifier);
        }

        public static PendingChangesBeforeSwitchAction.Action CalculateForPartialSwitch(WorkspaceInfo wkInfo, UserAction pendingChangesOnSwitch, IShelvePendingChangesQuestioner questioner, ICmdNotifier notifier)
        {
            if (WorkspaceContent.GetChanges(wkInfo,
                    WorkspaceStatusOptions.FindChanged | WorkspaceStatusOptions.FindLocallyDeleted).Count == 0)
                return Action.Continue;

            switch (pendingChangesOnSwitch)
            {
                case UserAction.Shelve:
                    return Action.ContinueShelve;
                case UserAction.BringChanges:
                    return Action.ContinueShelveAndBringChanges;
                case UserAction.Interrupt:
                    return Action.Interrupt;
                default:
                    return Action.AskToContinue;
            }
        }
    }
}
