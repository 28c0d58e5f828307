/*
 * Validates the data for a new cloud workspace before its dialog closes. The name and server
 * checks run synchronously on the caller. A modal waiter then checks the server connection, runs
 * the repository-exists check for the name, and resolves each selected user or group to a SEID.
 * The first failing check leaves its text in a shared errorMessage variable, which the
 * after-operation delegate shows. The dialog closes only when that message is empty and no
 * exception occurred.
 */
using System.Collections.Generic;

using Codice.CM.Common;
using Codice.Client.Common.Threading;
using PlasticGui.Configuration;

namespace PlasticGui.CloudDrive.Workspaces
{
    public class WorkspaceCreationValidation
    {
        public static void AsyncValidation(
            WorkspaceCreationData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            // Written by the synchronous name check and by each background check, and read by the
            // after-operation delegate, which decides success from it alone.
            string errorMessage;

            if (!InputValidator.IsValidRepositoryName(
                    data.WorkspaceName,
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.CloudWorkspaceNameEmpty),
                    out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            // A server that fails validation has its message shown through the callback, and no
            // background work starts.
            if (!ValidateServerAndCreds.ValidateServer(
                    data.CloudServer, (message) => progressControls.ShowError(message)))
                return;

            progressControls.ShowProgress(PlasticLocalization.GetString(PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    InputValidator.CheckServerConnection(data.CloudServer, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                        return;

                    InputValidator.CheckRepositoryExists(data.CloudServer, data.WorkspaceName, out errorMessage);
                    if (!string.IsNullOrEmpty(errorMessage))
                        return;

                    // With no users selected validation ends here, leaving Collaborators null.
                    if (!data.HasUsers())
                        return;

                    // Created fresh on each run, so a retry after an error does not keep SEIDs
                    // from an earlier attempt; on a failure partway through it holds the SEIDs
                    // resolved so far.
                    data.Collaborators = new List<SEID>();

                    foreach (SecurityMember userOrGroup in data.Users)
                    {
                        SEID userSeid;
                        // Stops at the first user or group that cannot be resolved, and its
                        // message is the one the dialog shows.
                        if (!ValidateUser(data.CloudServer, userOrGroup.Name, out errorMessage, out userSeid))
                        {
                            return;
                        }

                        data.Collaborators.Add(userSeid);
                    }
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Checked after the exception case because the background checks report
                    // ordinary failures through this message, not by throwing.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progressControls.ShowError(errorMessage);
                        return;
                    }

                    dialog.CloseDialog();
                });
        }

        /// <summary>
        /// An empty name fails with the no-user-selected message. A SEID found locally is returned
        /// without asking the server. Otherwise the server lookup is used, and a null result fails
        /// with a user-not-found message that names the user.
        /// </summary>
        static bool ValidateUser(
            string server,
            string userName,
            out string errorMessage,
            out SEID collaborator)
        {
            errorMessage = string.Empty;
            collaborator = null;

            if (string.IsNullOrEmpty(userName))
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.NoUserSelectedErrorMessage);
                return false;
            }

            if (WorkspaceWindow.Security.ValidateUserGroup.TryGetLocalSeid(
                    userName, out collaborator))
                return true;

            collaborator = WorkspaceWindow.Security.ValidateUserGroup.GetSeidFromName(server, userName);

            if (collaborator == null)
            {
                errorMessage = PlasticLocalization.GetString(PlasticLocalization.Name.UserNotFoundErrorMessage, userName);
                return false;
            }

            return true;
        }
    }
}
