/*
 * Maps an operation to an applier mode and a change-type mask, then runs the apply for the
 * workspace through the Plastic API.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges
{
    public static class ApplyLocalChanges
    {
        public enum Operation
        {
            Checkin,
            Shelve,
            UndoCheckout,
            ApplyLocalChanges
        }

        public static LocalChangesApplierResult Apply(
            WorkspaceInfo wkInfo,
            List<ChangeInfo> changes,
            Operation operation)
        {
            // Null or empty input returns an empty result without calling the API.
            if (changes == null || changes.Count == 0)
                return new LocalChangesApplierResult();

            LocalChangesApplierMode applyMode = GetApplierMode(operation);
            ChangeTypes typesToApply = GetTypesToApply(operation);

            return PlasticGui.Plastic.API.ApplyLocalChanges(
                wkInfo, changes, applyMode, typesToApply);
        }

        static ChangeTypes GetTypesToApply(Operation operation)
        {
            // Every operation applies removed-kept, changed and moved-changed items. All but
            // UndoCheckout also add Local, so undoing a checkout leaves local items out of the
            // mask.
            ChangeTypes result =
                ChangeTypes.RemovedKept | ChangeTypes.Changed | ChangeTypes.MovedChanged;
            if (operation == Operation.UndoCheckout)
                return result;

            return result | ChangeTypes.Local;
        }

        static LocalChangesApplierMode GetApplierMode(Operation operation)
        {
            switch (operation)
            {
                case Operation.UndoCheckout:
                    return LocalChangesApplierMode.UndoCheckout;
                case Operation.Shelve:
                    return LocalChangesApplierMode.IgnoreOutOfDate;
            }

            // Checkin and ApplyLocalChanges both fall through to Default.
            return LocalChangesApplierMode.Default;
        }
    }
}
