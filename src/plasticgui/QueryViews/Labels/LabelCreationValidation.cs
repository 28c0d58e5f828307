/*
 * Validates label creation input before the dialog closes. It runs cheap local checks of the name
 * and comment first, then a modal background check against the server for an existing label. When
 * all xlinks are to be labelled, it also checks the name in each xlinked repository.
 */
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.QueryViews.Labels
{
    public class LabelCreationValidation
    {
        public static void AsyncValidation(
            LabelCreationData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            string errorMessage;

            // The local checks stop at the first error, so the comment is checked only when the
            // name passes, and neither check reaches the server.
            if (!InputValidator.IsValidLabelName(
                    data.LabelName, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            if (!InputValidator.IsValidComment(
                    data.Comments, out errorMessage))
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
                    // When this reports an existing label, the xlink checks are skipped, and
                    // whatever message it leaves in errorMessage decides the result below.
                    if (InputValidator.CheckLabelExists(
                            data.RepSpec, data.LabelName, out errorMessage))
                        return;

                    if (!data.LabelAllXlinks)
                        return;

                    // Because data is a class instance, the fetched list stays on it, and
                    // CreateLabel, which fetches only when the list is null, can reuse it.
                    if (data.XlinksToLabel == null)
                    {
                        data.XlinksToLabel = Plastic.API.GetXLinksInChangesetTree(
                            data.RepSpec, data.ChangesetId);
                    }

                    InputValidator.IsLabelValidInXlinkedRepositories(
                        data.XlinksToLabel, data.LabelName, out errorMessage);
                },
                delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    // Any message left by the server-side checks keeps the dialog open and is
                    // shown; only a null or empty message lets the dialog close.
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
