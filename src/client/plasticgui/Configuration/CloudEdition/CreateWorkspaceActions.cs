/*
 * Creates a workspace for an existing repository in a background task while a modal progress
 * display runs. The work lambda checks that the name and path are free, creates a regular or
 * dynamic workspace, waits for a dynamic one to mount, and saves the path as default workspace and
 * root. Results come back through two channels: errorMessage for a failed availability check and
 * the waiter's Exception for anything thrown. The completion lambda shows one of them, giving the
 * exception priority, and closes the dialog only when both are empty.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.Configuration.CloudEdition
{
    public static class CreateWorkspaceActions
    {
        public static void AsyncCreate(
            WorkspaceCreationData creationData,
            IPlasticDialogCloser dialog,
            IProgressControls progress)
        {
            // Shared between the worker and the UI callbacks: the worker updates it at each step,
            // and the last callback shows its current value on the progress control.
            string currentProgressStep = string.Empty;

            string errorMessage = null;
            currentProgressStep = PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckingWorkspaceAvailable);

            progress.ShowProgress(currentProgressStep);

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                () =>
                {
                    InputValidator.CheckWorkspaceExists(
                        creationData.WkName,
                        creationData.WkPath,
                        out errorMessage);

                    // A non-empty message means the name or path is taken; returning here skips
                    // creation and leaves the prefixed message for the completion callback.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = CloudProjectActions.CreateWorkspaceError(errorMessage);
                        return;
                    }

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CreatingWorkspace, creationData.WkName);

                    WorkspaceInfo createdWorkspace = creationData.IsDynamicWorkspace ?
                        Plastic.API.CreateDynamicWorkspace(
                            creationData.WkPath, creationData.WkName, creationData.Repository) :
                        Plastic.API.CreateWorkspace(
                            creationData.WkPath, creationData.WkName, creationData.Repository);

                    // The default workspace is saved only after this mount wait, which is capped
                    // at 30 seconds.
                    if (creationData.IsDynamicWorkspace)
                    {
                        currentProgressStep = PlasticLocalization.GetString(
                            PlasticLocalization.Name.WaitingForDynamicWorkspaceToBeMounted, creationData.WkName);

                        TimeSpan waitTimeOut = TimeSpan.FromSeconds(30);
                        CmConnection.Get().GetWorkspaceHandler().
                            WaitUntilDynamicWorkspaceIsMounted(createdWorkspace, waitTimeOut);
                    }

                    Plastic.ConfigAPI.SaveDefaultWorkspace(creationData.WkPath);
                    Plastic.ConfigAPI.SaveDefaultWorkspaceRoot(creationData.WkPath);
                },
                () =>
                {
                    progress.HideProgress();

                    if (waiter.Exception != null)
                    {
                        progress.ShowError(waiter.Exception.Message);
                        return;
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progress.ShowError(errorMessage);
                        return;
                    }

                    // Reached only when nothing was thrown and the availability check passed.
                    dialog.CloseDialog();
                },
                () => { progress.ShowProgress(currentProgressStep); });
        }
    }
}
