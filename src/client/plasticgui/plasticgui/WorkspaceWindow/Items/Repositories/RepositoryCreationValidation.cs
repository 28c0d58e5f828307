/*
 * Validates the create repository dialog. The name and server are checked on the calling thread,
 * then a modal background step checks the connection and whether the repository already exists.
 * Errors appear in the dialog's error area and keep it open; success records the server as last
 * used and closes the dialog.
 */
using Codice.Client.Common;
using Codice.Client.Common.Servers;
using Codice.Client.Common.Threading;

using PlasticGui.Configuration;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class RepositoryCreationValidation
    {
        public static void AsyncValidation(
            RepositoryCreationData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            string error;
            if (!InputValidator.IsValidRepositoryName(data.RepName, out error))
            {
                progressControls.ShowError(error);
                return;
            }

            // ValidateServer shows its own message through the callback, so a false result only
            // needs to end the call.
            if (!ValidateServerAndCreds.ValidateServer(data.ServerName,
                (message) => progressControls.ShowError(message)))
                return;

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Validating));

            // Written on the worker thread and read in the completion delegate; null or empty
            // means no problem was found.
            string errorMessage = null;

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    InputValidator.CheckServerConnection(data.ServerName, out errorMessage);

                    // A failed connection skips the existence check and leaves the connection
                    // error as the message.
                    if (!string.IsNullOrEmpty(errorMessage))
                        return;

                    InputValidator.CheckRepositoryExists(data.ServerName, data.RepName, out errorMessage);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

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
        /// Same rule as in the combined dialog: the recent list is always updated, and the
        /// configuration is saved only when the value changes.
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
