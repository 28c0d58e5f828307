/*
 * Creates a repository and workspace on the server named in the client configuration, in a modal
 * background task. The worker notes whether the repository exists, checks that the workspace name
 * and path are free, creates the repository only if it was missing, then creates the workspace on
 * it and saves its path as default workspace and root. As in the other creation flows, a failed
 * check ends the worker with a message in errorMessage, and thrown exceptions come back through
 * the waiter. The dialog closes only when neither happened.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui.Configuration.CloudEdition;

namespace PlasticGui.Configuration.TeamEdition
{
    public static class StartNewTeamProjectActions
    {
        public static void AsyncCreate(
            TeamProjectCreationData creationData,
            IPlasticDialogCloser dialog,
            IProgressControls progress)
        {
            string currentProgressStep = string.Empty;

            string errorMessage = null;

            currentProgressStep = PlasticLocalization.GetString(
                PlasticLocalization.Name.CheckingLocalRepositoryAvailable);

            progress.ShowProgress(currentProgressStep);

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                () =>
                {
                    string defaultServerSpec = Plastic.ConfigAPI.GetClientConfServer();

                    // An existing repository is not an error: it is reused for the workspace, and
                    // this result only decides below whether to create it.
                    bool repExists = Plastic.API.CheckRepositoryExists(
                        defaultServerSpec, creationData.RepositoryName);

                    currentProgressStep = PlasticLocalization.GetString(
                        PlasticLocalization.Name.CheckingWorkspaceAvailable);

                    InputValidator.CheckWorkspaceExists(
                        creationData.WorkspaceName,
                        creationData.WorkspacePath,
                        out errorMessage);

                    // A taken workspace name or path stops the task before the repository is
                    // created.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        errorMessage = CloudProjectActions.CreateWorkspaceError(errorMessage);
                        return;
                    }

                    // This message is shown whether or not the repository is then created.
                    currentProgressStep = string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.CreatingLocalRepository),
                        creationData.RepositoryName);

                    if (!repExists)
                        Plastic.API.CreateRepository(defaultServerSpec, creationData.RepositoryName);

                    currentProgressStep = string.Format(
                        PlasticLocalization.GetString(
                            PlasticLocalization.Name.CreatingWorkspace),
                        creationData.WorkspaceName);

                    // Unlike the cloud flows there is no dynamic workspace option here; a regular
                    // workspace is always created.
                    Plastic.API.CreateWorkspace(
                        creationData.WorkspacePath,
                        creationData.WorkspaceName,
                        creationData.RepositoryName);

                    Plastic.ConfigAPI.SaveDefaultWorkspace(creationData.WorkspacePath);
                    Plastic.ConfigAPI.SaveDefaultWorkspaceRoot(creationData.WorkspacePath);
                },
                () =>
                {
                    // An exception is reported first, then a failed check, and only success closes
                    // the dialog.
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

                    dialog.CloseDialog();
                },
                () => { progress.ShowProgress(currentProgressStep); });
        }
    }
}
