/*
 * Builds the condition list for the sync view from recorded help events: how often the sync view
 * was opened, and whether any distributed-cloud-project event was recorded.
 */
using System.Collections.Generic;

namespace PlasticGui.Help.Conditions
{
    public static class SyncConditions
    {
        public static List<Condition> Get(GuiHelpEvents events)
        {
            List<Condition> result = new List<Condition>();

            SecureCondition.Add("sync-open-count",
                () => events.GetEventCount("sync-view-open"),
                result);

            SecureCondition.Add("distributed-cloud-project",
                () => events.GetEventCount("distributed-cloud-project") > 0,
                result);

            return result;
        }
    }
}
