/*
 * Creates a workspace from dialog data on a worker thread and hands the new WorkspaceInfo to a
 * callback. Both public entry points call DoCreate and differ only in that callback: the
 * workspaces view refreshes and selects, while the home view opens the workspace. On the thread,
 * DoCreate runs the creation, an optional wait for a dynamic mount, the default-root save and the
 * Gluon flag. Afterwards it hides progress and either displays the exception or invokes the
 * callback.
 */
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.Client.Common.EventTracking;
using Codice.Client.Common.Threading;
using Codice.CM.Common;
using PlasticGui.EventTracking;
using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.WorkspaceWindow.Home
{
    public static class CreateWorkspace
    {
        public static void ForWorkspacesView(
            WorkspaceCreationData wkCreationData,
            IProgressControls progressControls,
            IWorkspacesRefreshableView workspacesView)
        {
            DoCreate(wkCreationData, progressControls, workspacesView.RefreshAndSelect);
        }

        public static void ForHomeView(
            WorkspaceCreationData wkCreationData,
            IProgressControls progressControls,
            System.Action<WorkspaceInfo> openAndUpdateWorkspaceDelegate)
        {
            DoCreate(wkCreationData, progressControls, openAndUpdateWorkspaceDelegate);
        }

        static void DoCreate(
            WorkspaceCreationData wkCreationData,
            IProgressControls progressControls,
            System.Action<WorkspaceInfo> afterOperationDelegate)
        {
            // A false Result means nothing is tracked, shown or created.
            if (!wkCreationData.Result)
                return;

            TrackFeatureUseEvent.For(
                GetEventCloudOrganization.Default(),
                "create workspace");

            // Shared between the worker and the progress delegate. The worker switches it to the
            // mount-waiting text for dynamic workspaces, and the progress delegate redisplays
            // whatever it holds at each tick.
            string currentProgressStep = string.Empty;

            currentProgressStep = PlasticLocalization.GetString(
                PlasticLocalization.Name.CreatingWorkspace,
                wkCreationData.WkName);

            progressControls.ShowProgress(currentProgressStep);

            WorkspaceInfo workspaceInfoResult = null;

            IThreadWaiter waiter = ThreadWaiter.GetWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    workspaceInfoResult = wkCreationData.IsDynamicWorkspace ?
                        Plastic.API.CreateDynamicWorkspace(
                            wkCreationData.WkPath,
                            wkCreationData.WkName,
                            wkCreationData.Repository) :
                        Plastic.API.CreateWorkspace(
                            wkCreationData.WkPath,
                            wkCreationData.WkName,
                            wkCreationData.Repository);

                    if (wkCreationData.IsDynamicWorkspace)
                    {
                        currentProgressStep = PlasticLocalization.GetString(
                            PlasticLocalization.Name.WaitingForDynamicWorkspaceToBeMounted,
                            wkCreationData.WkName);

                        // Waits up to 30 seconds for the mount before the default root is saved
                        // and the callback runs.
                        CmConnection.Get().GetWorkspaceHandler().
                            WaitUntilDynamicWorkspaceIsMounted(
                                workspaceInfoResult,
                                System.TimeSpan.FromSeconds(30));
                    }

                    Plastic.ConfigAPI.SaveDefaultWorkspaceRoot(
                        wkCreationData.WkPath);

                    // The null check keeps SetAsGluonWorkspace from being called when creation
                    // returned no workspace.
                    if (wkCreationData.IsGluonWorkspace &&
                        workspaceInfoResult != null)
                        Plastic.API.SetAsGluonWorkspace(
                            workspaceInfoResult);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // On failure the callback is skipped, so views are neither refreshed nor
                    // opened for a workspace that may not exist.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // The callback may be null, in which case creation ends after progress is
                    // hidden.
                    if (afterOperationDelegate != null)
                        afterOperationDelegate(workspaceInfoResult);
                },
                /*progressUpdateDelegate*/ delegate
                {
                    progressControls.ShowProgress(currentProgressStep);
                });
        }
    }
}
