/*
 * Validates new-workspace input in two stages: quick synchronous format checks, then a modal
 * background check that the workspace does not already exist. Only when both pass is the
 * repository remembered as the last used one and the dialog closed. Any failure is shown through
 * progressControls, and the dialog stays open.
 */
using System;

using Codice.Client.Common;
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.Home.Workspaces
{
    public class WorkspaceCreationValidation
    {
        public static void AsyncValidation(
            WorkspaceCreationData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            // Reused by the background check: the worker writes it, and the after-operation
            // delegate reads it once the wait ends.
            string errorMessage;

            // Checks run in the order repository, name, path, and only the first failure is shown.
            if (!InputValidator.IsValidRepSpec(data.Repository, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            if (!InputValidator.IsValidWorkspaceName(data.WkName, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            if (!InputValidator.IsValidWorkspacePath(data.WkPath, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    InputValidator.CheckWorkspaceExists(
                        data.WkName, data.WkPath, out errorMessage);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();

                    // An exception is displayed as an exception rather than in the dialog's error
                    // area.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (!String.IsNullOrEmpty(errorMessage))
                    {
                        progressControls.ShowError(errorMessage);
                        return;
                    }

                    UpdateLastUsedRepositoryPreference(data.Repository);

                    dialog.CloseDialog();
                });
        }

        /// <summary>
        /// Writes the configuration file only when the value actually changes.
        /// </summary>
        static void UpdateLastUsedRepositoryPreference(string repository)
        {
            if (PlasticGuiConfig.Get().Configuration.LastUsedRepository == repository)
                return;

            PlasticGuiConfig.Get().Configuration.LastUsedRepository = repository;
            PlasticGuiConfig.Get().Save();
        }

    }
}
