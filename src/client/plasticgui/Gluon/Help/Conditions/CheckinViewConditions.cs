/*
 * Gathers the help conditions for the check-in view from the workspace status, the current filter
 * and the recorded GUI help events. Values that are already at hand become plain conditions. The
 * others are wrapped in lambdas handed to SecureCondition.Add, which read the status, events or
 * options. Each call returns a new list.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using Codice.CM.Common;
using PlasticGui.Help;
using PlasticGui.Help.Conditions;

namespace PlasticGui.Gluon.Help.Conditions
{
    public static class CheckinViewConditions
    {
        public static List<Condition> Get(
            GuiHelpEvents events,
            WorkspaceInfo wkInfo,
            WorkspaceStatusResult status,
            WorkspaceStatusOptions options,
            string currentFilter,
            int viewFilterItemsCount)
        {
            List<Condition> result = new List<Condition>();

            // The status conditions are added first; with a null status they are simply absent
            // from the list.
            AddConditionsFromStatusResult(status, result);

            // Any non-empty filter text counts as enabled; null and empty both give false.
            result.Add(new Condition(
                "filter-enabled", !string.IsNullOrEmpty(currentFilter)));

            result.Add(new Condition(
                "view-filter-items-count", viewFilterItemsCount));

            // The check-in count comes from the recorded checkin-done events.
            SecureCondition.Add(
                "pendingchanges-checkins-count",
                () => events.GetEventCount("checkin-done"),
                result);

            SecureCondition.Add(
                "pendingchanges-option-checkouts", () =>
                    PendingChangesConditions.AreFindCheckoutOptionsApplied(options),
                result);

            SecureCondition.Add(
                "pendingchanges-option-localchanges", () =>
                    PendingChangesConditions.AreFindLocalChangesOptionsApplied(options),
                result);

            return result;
        }

        static void AddConditionsFromStatusResult(
            WorkspaceStatusResult status, List<Condition> result)
        {
            // A null status adds none of the seven status conditions below.
            if (status == null)
                return;

            SecureCondition.Add(
                "view-items-count", () => status.Changes.Count, result);

            // These three checks and the private count below each scan the same status.Changes
            // collection.
            SecureCondition.Add(
                "pendingchanges-with-locally-deleted-items",
                () => PendingChangesConditions.HasLocallyDeletedItem(status.Changes),
                result);

            SecureCondition.Add(
                "pendingchanges-with-locally-moved-files",
                () => PendingChangesConditions.HasLocallyMovedFiles(status.Changes),
                result);

            SecureCondition.Add(
                "pendingchanges-with-locally-moved-directories",
                () => PendingChangesConditions.HasLocallyMovedDirectories(status.Changes),
                result);

            SecureCondition.Add(
                "pendingchanges-privates-count",
                () => PendingChangesConditions.GetPrivateItemsCount(status.Changes),
                result);

            // The timing conditions take the total time and the moved-processing time from the
            // status run.
            SecureCondition.Add(
                "pendingchanges-time", () => status.ExecutionTimes.Total, result);

            SecureCondition.Add(
                "pendingchanges-moved-calculation-time",
                () => status.ExecutionTimes.ProcessingMoved,
                result);
        }
    }
}
