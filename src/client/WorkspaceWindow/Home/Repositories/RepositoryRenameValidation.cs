/*
 * Checks a proposed repository name while the rename dialog is open. It closes the dialog only
 * when every check passes. Same-name and format checks run locally and stop at the first error.
 * The existence check runs on the server through a modal waiter. Any error leaves the dialog open
 * with the message shown.
 */
using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using PlasticGui;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    /// <summary>
    /// Result starts false, and RepositoryOperations.RenameRepository does nothing unless it is
    /// true.
    /// </summary>
    public struct RepositoryRenameData
    {
        public bool Result;
        internal RepositoryInfo RepInfo;
        internal string NewName;

        public RepositoryRenameData(RepositoryInfo repInfo, string newName)
        {
            Result = false;
            RepInfo = repInfo;
            NewName = newName;
        }
    }

    public class RepositoryRenameValidation
    {
        public static void AsyncValidation(
            RepositoryRenameData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            // The comparison is exact, so a name differing only in letter case is not rejected
            // here.
            if (data.NewName == data.RepInfo.Name)
            {
                progressControls.ShowError(PlasticLocalization.GetString(
                    PlasticLocalization.Name.ProvideDifferentRepositoryName));
                return;
            }

            string errorMessage;
            if (!InputValidator.IsValidRepositoryName(data.NewName, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Validating));

            // A modal waiter runs the server check.
            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // errorMessage is reused as the out target. It is written on the background
                    // thread and read in the after-delegate.
                    InputValidator.CheckRepositoryExists(data.RepInfo.Server, data.NewName, out errorMessage);
                },
                /*afterOperationDelegate*/ delegate
                {
                    progressControls.HideProgress();
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // A non-empty message from the server check keeps the dialog open and shows
                    // the message.
                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progressControls.ShowError(errorMessage);
                        return;
                    }

                    // Reached only when every check passed.
                    dialog.CloseDialog();
                });
        }
    }
}
