// Stand-in for PendingChangesBeforeSwitchAction of the client core (Codice.Client.Commands), which is not part of this project.
using System;

using Codice.CM.Common;
using Codice.CM.Common.Selectors;
using Codice.Client.Common;

namespace Codice.Client.Commands
{
    public static class PendingChangesBeforeSwitchAction
    {
        public enum Action
        {
            None,
            Shelve,
            Bring,
            Cancel
        }

        public static PendingChangesBeforeSwitchAction.Action CalculateForSwitch(WorkspaceInfo wkInfo, WorkspaceSelector selector, UpdateFlags updateFlags, SetSelectorFlags setSelectorFlags, UserAction pendingChangesOnSwitch, IShelvePendingChangesQuestioner questioner, ICmdNotifier notifier)
        {
            throw new NotSupportedException("CalculateForSwitch is not stood in");
        }

        public static PendingChangesBeforeSwitchAction.Action CalculateForPartialSwitch(WorkspaceInfo wkInfo, UserAction pendingChangesOnSwitch, IShelvePendingChangesQuestioner questioner, ICmdNotifier notifier)
        {
            throw new NotSupportedException("CalculateForPartialSwitch is not stood in");
        }
    }
}
