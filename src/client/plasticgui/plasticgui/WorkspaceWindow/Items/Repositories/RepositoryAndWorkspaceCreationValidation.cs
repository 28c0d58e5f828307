/*
 * Validates the combined repository and workspace dialog before it closes. Quick checks run first
 * on the calling thread and report through ShowError; only when they pass does a modal background
 * step test the server connection and whether the repository and workspace exist. On success the
 * server is recorded as recent and last used and the dialog closes; on any failure the dialog
 * stays open with the error shown.
 */
using Codice.Client.Common;
using Codice.Client.Common.Servers;
using Codice.Client.Common.Threading;

using PlasticGui.Configuration;
using PlasticGui.WorkspaceWindow.Home.Workspaces;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class RepositoryAndWorkspaceCreationValidation
    {
        public static void AsyncValidation(
            RepositoryAndWorkspaceCreationData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            // Each failed check has already shown its message, so this method only has to stop.
            if (!ValidateRepository(data, progressControls))
                return;

            if (!ValidateWorkspace(data, progressControls))
                return;

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Validating));

            string errorMessage = null;

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    InputValidator.CheckServerConnection(data.ServerName, out errorMessage);

                    // If the server cannot be reached, the existence checks are skipped and the
                    // connection message stays.
                    if (!string.IsNullOrEmpty(errorMessage))
                        return;

                    InputValidator.CheckRepositoryExists(data.ServerName, data.RepName, out errorMessage);

                    if (!data.CreateWorkspace)
                        return;

                    InputValidator.CheckWorkspaceExists(
                        data.WkName, data.WkPath, out errorMessage);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // An exception goes to the global handler rather than to the dialog's error
                    // area, and the dialog stays open.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                    }
                    else if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progressControls.ShowError(errorMessage);
                    }
                    else
                    {
                        UpdateLastUsedRepServerPreference(data.ServerName);
                        dialog.CloseDialog();
                    }
                });
        }

        /// <summary>
        /// These repository checks run only when a workspace is to be created; otherwise this
        /// passes at once.
        /// </summary>
        static bool ValidateRepository(
            RepositoryAndWorkspaceCreationData data,
            IProgressControls progressControls)
        {
            if (!data.CreateWorkspace)
                return true;

            string error;
            if (!InputValidator.IsValidRepositoryName(data.RepName, out error))
            {
                progressControls.ShowError(error);
                return false;
            }

            // A true result from CheckRepositoryExists is treated as a failure here, and its
            // message is shown.
            if (InputValidator.CheckRepositoryExists(data.ServerName, data.RepName, out error))
            {
                progressControls.ShowError(error);
                return false;
            }

            // ValidateServer reports its own problems through the callback, which routes them to
            // the dialog's error area.
            if (!ValidateServerAndCreds.ValidateServer(data.ServerName,
                (message) => progressControls.ShowError(message)))
                return false;

            return true;
        }

        static bool ValidateWorkspace(
            RepositoryAndWorkspaceCreationData data,
            IProgressControls progressControls)
        {
            string error;
            // The repository name is checked as a repository spec even when no workspace is
            // created, so this check runs on every call.
            if (!InputValidator.IsValidRepSpec(data.RepName, out error))
            {
                progressControls.ShowError(error);
                return false;
            }

            if (data.CreateWorkspace && !InputValidator.IsValidWorkspaceName(data.WkName, out error))
            {
                progressControls.ShowError(error);
                return false;
            }

            if (data.CreateWorkspace && !InputValidator.IsValidWorkspacePath(data.WkPath, out error))
            {
                progressControls.ShowError(error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// The server is added to the recent list every time, but the configuration is saved only
        /// when the last used server actually changes.
        /// </summary>
        static void UpdateLastUsedRepServerPreference(string serverName)
        {
            KnownServers.AddRecent(serverName);

            if (PlasticGuiConfig.Get().Configuration.LastUsedRepServer == serverName)
                return;

            PlasticGuiConfig.Get().Configuration.LastUsedRepServer = serverName;
            PlasticGuiConfig.Get().Save();
        }
    }
}
