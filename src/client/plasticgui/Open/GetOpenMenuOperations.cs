/*
 * Decides which Open menu entries each view offers, based on its selection info. Get adds
 * OpenInExplorer only for a single selection and, unless a deleted change is selected, Open,
 * OpenWith and OpenWithCustom. GetWithoutOpenInExplorerOption, used by the diff, history and
 * browse repository views, offers either those three open entries or nothing.
 */
using PlasticGui.WorkspaceWindow.BrowseRepository;
using PlasticGui.WorkspaceWindow.Diff;
using PlasticGui.WorkspaceWindow.History;
using PlasticGui.WorkspaceWindow.Items;
using PlasticGui.WorkspaceWindow.PendingChanges;
using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search;

namespace PlasticGui.WorkspaceWindow.Open
{
    public static class GetOpenMenuOperations
    {
        public static OpenMenuOperations ForPendingChangesView(SelectedChangesGroupInfo info)
        {
            return Get(info.SelectedCount, info.IsAnyDeletedSelected);
        }

        public static OpenMenuOperations ForItemsView(SelectedPathsGroupInfo info)
        {
            return Get(info.SelectedCount, false);
        }

        public static OpenMenuOperations ForDiffView(SelectedDiffsGroupInfo info)
        {
            return GetWithoutOpenInExplorerOption(
                info.SelectedItemsCount, info.AllowOpenSelection);
        }

        public static OpenMenuOperations ForSearchResultsDialog(SelectedSearchResultsInfo info)
        {
            return Get(info.SelectedCount, false);
        }

        public static OpenMenuOperations ForExplorerView(SelectedPathsGroupInfo info)
        {
            return Get(info.SelectedCount, false);
        }

        public static OpenMenuOperations ForHistoryView(SelectedHistoryGroupInfo info)
        {
            // A directory in history gets no open entries at all.
            if (info.IsDirectory)
                return OpenMenuOperations.None;

            return GetWithoutOpenInExplorerOption(
                info.SelectedRevisionsCount, info.IsHistoryRevisionSelection);
        }

        public static OpenMenuOperations ForBrowseRepositoryView(
            SelectedBrowseRepositoryGroupInfo info)
        {
            // Directory selections are not openable here, so only file selections get the open
            // entries.
            return GetWithoutOpenInExplorerOption(info.SelectedItemsCount, !info.IsDirectorySelection);
        }

        /// <summary>
        /// For example, one selected deleted change gives only OpenInExplorer; three non-deleted
        /// items give Open, OpenWith and OpenWithCustom without OpenInExplorer; zero items give
        /// None.
        /// </summary>
        static OpenMenuOperations Get(int selectedCount, bool isDeleted)
        {
            if (selectedCount == 0)
                return OpenMenuOperations.None;

            OpenMenuOperations operations = OpenMenuOperations.None;

            if (selectedCount == 1)
                operations |= OpenMenuOperations.OpenInExplorer;

            if (isDeleted)
                return operations;

            operations |= OpenMenuOperations.Open;
            operations |= OpenMenuOperations.OpenWith;
            operations |= OpenMenuOperations.OpenWithCustom;

            return operations;
        }

        static OpenMenuOperations GetWithoutOpenInExplorerOption(
            int selectedCount, bool allowOpenSelection)
        {
            // An empty selection or a view that disallows opening yields None.
            if (selectedCount == 0 || !allowOpenSelection)
                return OpenMenuOperations.None;

            return OpenMenuOperations.Open
                | OpenMenuOperations.OpenWith
                | OpenMenuOperations.OpenWithCustom;
        }
    }
}
