/*
 * Checks a new sync view name and closes the dialog only when the name differs from the old one
 * and is not empty. Otherwise it shows an error through the progress controls and leaves the
 * dialog open. The equality check runs first, so an empty name equal to an empty old name reports
 * the different-name error.
 */
namespace PlasticGui.WorkspaceWindow.Sync
{
    public struct NewNameData
    {
        internal string OldName;
        internal string NewName;

        public NewNameData(string oldName, string newName)
        {
            OldName = oldName;
            NewName = newName;
        }
    }

    public class NewNameValidation
    {
        public static void AsyncValidation(
            NewNameData data,
            IPlasticDialogCloser dialog,
            IProgressControls progressControls)
        {
            if (data.NewName == data.OldName)
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.ProvideDifferentSyncViewName));
                return;
            }

            if (string.IsNullOrEmpty(data.NewName))
            {
                progressControls.ShowError(
                    PlasticLocalization.GetString(PlasticLocalization.Name.SyncViewNameEmpty));
                return;
            }

            dialog.CloseDialog();
        }
    }
}
