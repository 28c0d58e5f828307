/*
 * Mutable summary of the current selection, filled by callers and read by ItemsMenuUpdater. First*
 * fields describe the first selected item, IsAny* fields any item, and *Every* fields all items.
 * All counts and flags start at zero or false, and FilterInfo starts as a new empty instance
 * rather than null.
 */
namespace PlasticGui.WorkspaceWindow.Items
{
    public class SelectedPathsGroupInfo
    {
        public int SelectedCount;

        public bool FirstIsControlled;
        public bool FirstIsDirectory;
        public bool FirstIsXlink;

        public bool IsAnyPrivateSelected;
        public bool IsAnyAddedSelected;
        public bool IsAnyDirectorySelected;
        public bool IsAnyCheckedinSelected;
        public bool IsAnyCheckedoutSelected;
        public bool IsCheckedoutEverySelected;

        public bool IsRootSelected;
        public bool IsAnyBinSelected;
        public bool IsAnyTextSelected;
        public bool IsAnyItemOutsideWorkspace;

        public bool HasCutItems;

        public bool IsDirectoryEverySelected;
        public bool IsCheckedinEverySelected;
        public bool IsChangedEverySelected;

        public bool IsEmptyWorkspace;

        public FilesFilterPatternsInfo FilterInfo;

        public SelectedPathsGroupInfo()
        {
            FilterInfo = new FilesFilterPatternsInfo();
        }
    }
}
