/*
 * Checks a label request before the label dialog closes. The local checks on the name and the
 * comment run first on the calling thread, and then the repository checks run through a modal
 * thread waiter. Errors are shown through the progress controls, so the dialog stays open, and it
 * closes only when no exception and no error remain.
 */
using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    public class ChangesetLabelValidation
    {
        public static void AsyncValidation(
            ChangesetLabelData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            string error;

            // A failing local check shows its error and returns before any progress is shown or
            // any background work starts.
            if (!InputValidator.IsValidLabelName(data.LabelName, out error))
            {
                progressControls.ShowError(error);
                return;
            }

            if (!InputValidator.IsValidComment(data.Comments, out error))
            {
                progressControls.ShowError(error);
                return;
            }

            progressControls.ShowProgress(PlasticLocalization.GetString(
                PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();

            waiter.Execute(
                delegate
                {
                    // The xlink check runs only when CheckLabelExists returns false. The
                    // completion callback reads whatever error the last check that ran left in the
                    // shared variable.
                    if (!InputValidator.CheckLabelExists(
                        data.RepSpec,
                        data.LabelName,
                        out error))
                    {
                        if (data.LabelAllXlinks)
                        {
                            if (data.XlinksToLabel == null)
                                data.XlinksToLabel = Plastic.API.GetXLinksInChangesetTree(
                                    data.RepSpec, data.ChangesetId);

                            InputValidator.IsLabelValidInXlinkedRepositories(
                                data.XlinksToLabel, data.LabelName, out error);
                        }
                    }
                },
                delegate
                {
                    progressControls.HideProgress();

                    if (waiter.Exception != null)
                    {
                        ExceptionsHandler.DisplayException(waiter.Exception);
                        return;
                    }

                    if (!string.IsNullOrEmpty(error))
                    {
                        progressControls.ShowError(error);
                        return;
                    }

                    dialog.CloseDialog();
                });
        }
    }
}
