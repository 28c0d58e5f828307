/*
 * Finds a sync view name not yet used by appending _2, _3 and so on.
 */
using System.Collections.Generic;

namespace PlasticGui.WorkspaceWindow.Sync
{
    public static class SyncViewNameChecker
    {
        public static string GetNonExistingSyncViewName(string proposedName, List<SyncView> syncViews)
        {
            string result = proposedName;
            int counter = 2;
            // A null list means no name is taken, so the proposed name comes back unchanged; names
            // are compared case-sensitively.
            while (syncViews != null && syncViews.Exists(view => view.Name == result))
            {
                result = proposedName + "_" + counter;
                counter++;
            }
            return result;
        }
    }
}
