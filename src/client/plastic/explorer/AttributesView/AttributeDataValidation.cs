/*
 * Validates a proposed attribute name and closes the dialog only when it passes. The name syntax
 * is checked at once on the calling thread. If the name equals the existing attribute's name, the
 * dialog closes with no server check. Otherwise a modal waiter runs the existence check on a
 * worker thread. Its completion delegate then shows an exception, shows the reported error, or
 * closes the dialog.
 */
using System;

using Codice.Client.Common.Threading;

namespace PlasticGui.WorkspaceWindow.QueryViews.Attributes
{
    public class AttributeDataValidation
    {
        public static void AsyncValidation(
            AttributeData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            string errorMessage;
            if (!InputValidator.IsValidAttributeName(data.NewName, out errorMessage))
            {
                progressControls.ShowError(errorMessage);
                return;
            }

            // Renaming to the same name changes nothing, so no server check is needed.
            if (data.AttributeInfo != null && data.NewName == data.AttributeInfo.Name)
            {
                dialog.CloseDialog();
                return;
            }

            progressControls.ShowProgress(
                PlasticLocalization.GetString(PlasticLocalization.Name.Validating));

            IThreadWaiter waiter = ThreadWaiter.GetModalWaiter();
            waiter.Execute(
                /*threadOperationDelegate*/ delegate
                {
                    // Writes the captured errorMessage local, which the completion delegate reads
                    // afterwards; a null or empty value means no error was reported.
                    InputValidator.CheckAttributeExists(data.RepSpec, data.NewName, out errorMessage);
                },
                /*afterOperationDelegate*/ delegate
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
