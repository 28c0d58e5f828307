using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.PendingChanges.Changelists
{
    public class ChangelistCreationValidation
    {
        /// <summary>
        /// Closes the dialog only when the name is valid and, if requested, no changelist with that
        /// name exists. Otherwise it shows the error and leaves the dialog open.
        /// </summary>
        public static void Validation(
            WorkspaceInfo wkInfo, string name, bool checkForExistingChangelist,
            IPlasticDialogCloser dialog, IProgressControls progressControls)
        {
            string error;
            if (!InputValidator.IsValidChangelistName(name, out error))
            {
                progressControls.ShowError(error);
                return;
            }

            // For this case we want to avoid checking if the changelist already exists
            // In case that we are creating the changelist to move changes to there and we know it to be new.
            if (!checkForExistingChangelist)
            {
                dialog.CloseDialog();
                return;
            }

            if (InputValidator.CheckChangelistExists(wkInfo, name, out error))
            {
                progressControls.ShowError(error);
                return;
            }

            dialog.CloseDialog();
        }
    }
}
