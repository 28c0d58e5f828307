/*
 * Creates or edits an xlink through XLinkCmdImpl on the calling thread. If a pending changes
 * updater is given, it is then updated, and the items view is refreshed with the xlink's path
 * selected. Both methods follow the same sequence, and an exception from the command reaches the
 * caller and skips the refresh.
 */
using System.Collections.Generic;

using Codice.Client.BaseCommands;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class XlinkOperations
    {
        public static void CreateXlink(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            XLinkCmdImpl.XlinkParams xlinkParams,
            PendingChangesUpdater pendingChangesUpdater)
        {
            // The command object is built with a null argument and used for a single call.
            XLinkCmdImpl xlinkCmd = new XLinkCmdImpl(null);
            xlinkCmd.CreateXlink(xlinkParams);

            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(System.DateTime.Now);

            List<string> pathsToSelect = new List<string>();
            pathsToSelect.Add(xlinkParams.path);

            itemsView.RefreshAndSelect(pathsToSelect);
        }

        public static void EditXlink(
            IWorkspaceWindow window,
            IItemsRefreshableView itemsView,
            XLinkCmdImpl.XlinkParams xlinkParams,
            PendingChangesUpdater pendingChangesUpdater)
        {
            XLinkCmdImpl xlinkCmd = new XLinkCmdImpl(null);
            xlinkCmd.EditXlink(xlinkParams);

            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(System.DateTime.Now);

            List<string> pathsToSelect = new List<string>();
            pathsToSelect.Add(xlinkParams.path);

            itemsView.RefreshAndSelect(pathsToSelect);
        }
    }
}
