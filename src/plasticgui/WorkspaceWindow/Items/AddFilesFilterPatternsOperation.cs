/*
 * Applies confirmed filter rules by adding or removing patterns of the given filter type. The
 * rules apply either globally or to the current workspace, depending on the user's choice.
 * Afterwards it refreshes pending changes and the items and repository browser views. Nothing
 * happens unless the confirmation data has Result set.
 */
using Codice.Client.BaseCommands;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class AddFilesFilterPatternsOperation
    {
        public static void Run(
            WorkspaceInfo wkInfo,
            IWorkspaceWindow wkWindow,
            FilterTypes type,
            FilterOperationType operation,
            FilterRulesConfirmationData filterRulesConfirmationData,
            IPendingChangesUpdater pendingChangesUpdater)
        {
            if (!filterRulesConfirmationData.Result)
                return;

            FilterMode mode = filterRulesConfirmationData.ApplyRulesToAllWorkspaces ?
                FilterMode.Global : FilterMode.CurrentWorkspace;

            // Any operation other than Add removes the patterns.
            if (operation == FilterOperationType.Add)
            {
                FilterWriter.AddPatterns(
                    filterRulesConfirmationData.Rules, type, mode, wkInfo);
            }
            else
            {
                FilterWriter.RemovePatterns(
                    filterRulesConfirmationData.Rules, type, mode, wkInfo);
            }

            // The pending changes updater is optional, but both view refreshes always run.
            if (pendingChangesUpdater != null)
                pendingChangesUpdater.Update(System.DateTime.Now);

            wkWindow.RefreshView(ViewType.ItemsView);
            wkWindow.RefreshView(ViewType.BrowseRepositoryView);
        }
    }
}
