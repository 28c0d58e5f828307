/*
 * Chooses the dialog title key: rename titles when not creating, new-item titles when creating,
 * each split into directory and file.
 */
namespace PlasticGui.WorkspaceWindow.Items
{
    public static class NewNameUserInfo
    {
        public static PlasticLocalization.Name GetTitle(
            bool bIsCreation, bool bIsDirectory)
        {
            if (!bIsCreation)
            {
                return bIsDirectory ?
                    PlasticLocalization.Name.RenameDirTitle :
                    PlasticLocalization.Name.RenameFileTitle;
            }

            return bIsDirectory ?
                PlasticLocalization.Name.NewDirTitle :
                PlasticLocalization.Name.NewFileTitle;
        }
    }
}
