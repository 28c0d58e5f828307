/*
 * Validates a label rename before the dialog closes. It rejects an unchanged name and an invalid
 * name locally, then asks the server, under a modal waiter, whether a label with the new name
 * already exists.
 */
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    public class LabelRenameValidation
    {
        public static void AsyncValidation(
            LabelRenameData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            string errorMessage;

            // The comparison with the current name comes first, so an unchanged name is reported
            // without any further validation or server call.
            if (data.NewName == data.LabelInfo.Name)
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(
                        PlasticLocalization.Name.ProvideDifferentLabelName));
                return;
            }

            if (!InputValidator.IsValidLabelName(
                    data.NewName, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                delegate
                {
                    // The outcome is read through errorMessage in the completion delegate: a null
                    // or empty message closes the dialog, and any other message is shown.
                    InputValidator.CheckLabelExists(
                        data.RepSpec, data.NewName, out errorMessage);
                },
                delegate
                {
                    progressControls.HideProgress();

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
