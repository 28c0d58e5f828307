/*
 * Adds the given workspace paths to version control through Plastic.API.Add and then refreshes the
 * views that depend on them. Progress is shown before the waiter runs the add. When the waiter
 * finishes, progress is hidden and one of two things happens: an exception is displayed, or
 * pending changes, incoming changes and the workspace explorer view are refreshed and the optional
 * end delegate is called. Missing parent directories are added as well.
 */
using System;
using System.Collections;
using PlasticGui;
using Codice.CM.Common;
using Codice.Client.BaseCommands;
using Codice.Client.Commands;
using static Codice.Client.Common.GuiMessage;
using Plastic = PlasticGui.Plastic;
using Codice.Client.Common.Threading;
using PlasticGui.WorkspaceWindow;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Explorer.Operations
{
    public static class AddOperation
    {
        public static void Add(
            WorkspaceInfo wkInfo,
            ViewHost viewHost,
            IProgressControls progressControls,
            IGuiMessage guiMessage,
            string[] paths,
            bool bRecurse,
            IPendingChangesUpdater pendingChangesUpdater,
            IIncomingChangesUpdater incomingChangesUpdater,
            Action endOperationDelegate)
        {
            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.AddProgress));

            IList checkouts;

            AddOptions options = new AddOptions();
            options.AddPrivateParents = true;
            options.CheckoutParent = true;
            // Recurse and SearchForPrivatePaths both follow bRecurse, so they are always on or off
            // together.
            options.Recurse = bRecurse;
            options.SearchForPrivatePaths = bRecurse;
            // Read from the GUI configuration each time an add starts.
            options.HandleMetaFiles = PlasticGuiConfig.Get().Configuration.HandleMetaFiles;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                delegate
                {
                    Plastic.API.Add(wkInfo, paths, options, out checkouts);
                },
                delegate
                {
                    progressControls.HideProgress();

                    // On failure the method returns here, so no view is refreshed and
                    // endOperationDelegate is not called.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(guiMessage, waiter.Exception);
                        return;
                    }

                    // Both updaters are optional; null means there is no such view to refresh.
                    if (pendingChangesUpdater != null)
                        pendingChangesUpdater.Update(DateTime.Now);

                    if (incomingChangesUpdater != null)
                        incomingChangesUpdater.Update(DateTime.Now);

                    viewHost.RefreshView(ViewType.WorkspaceExplorerView);

                    if (endOperationDelegate != null)
                        endOperationDelegate();
                });
        }
    }
}
