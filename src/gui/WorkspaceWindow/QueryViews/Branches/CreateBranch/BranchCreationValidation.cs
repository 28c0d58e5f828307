/*
 * Checks a new branch's name and comment locally, then checks on a modal background waiter that
 * the branch does not already exist under the parent branch. The dialog closes only when every
 * check passes; any failure is shown through the progress controls and leaves the dialog open.
 */
using Codice.Client.Common;
using Codice.Client.Common.Threading;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public class BranchCreationValidation
    {
        public static void AsyncValidation(
            BranchCreationData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            string errorMessage;

            if (!InputValidator.IsValidBranchName(data.BranchName, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            if (!InputValidator.IsValidComment(data.Comments, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.Validating));

            // errorMessage is shared by both delegates: the background check writes it and the
            // completion delegate reads it. A null or empty value after the check counts as
            // success.
            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                delegate
                {
                    InputValidator.CheckBranchExists(
                        data.RepSpec, data.ParentBranchInfo.BranchId,
                        data.BranchName, out errorMessage);
                },
                delegate
                {
                    progressControls.HideProgress();

                    // A thrown exception is displayed in place of a validation message, and the
                    // dialog stays open.
                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (!string.IsNullOrEmpty(errorMessage))
                    {
                        progressControls.ShowError(errorMessage);
                        return;
                    }

                    dialog.CloseDialog();
                });
        }
    }
}
