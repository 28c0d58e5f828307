/*
 * Builds the labels and the set of enabled operations for the ignore, cloak and hidden changes
 * filter menu, from a selection in the items, pending changes or repository browser view. The
 * labels come from the selection's common name, extension and full path, falling back to generic
 * localized labels. Each list title switches from add to remove when any selected item is already
 * on that list. Operations stay None when nothing is selected, and in the items view also when the
 * workspace root is selected.
 */
namespace PlasticGui.WorkspaceWindow.Items
{
    public static class FilterMenuUpdater
    {
        public static FilterMenuActions GetMenuActions(SelectedPathsGroupInfo info)
        {
            FilterMenuActions result = BuildMenuActions(info.FilterInfo);

            if (info.SelectedCount > 0
                && !info.IsRootSelected)
            {
                result.Operations = GetAvailableMenuOperations(
                    info.IsAnyPrivateSelected, info.IsAnyDirectorySelected);
            }
            return result;
        }

        public static FilterMenuActions GetMenuActions(PendingChanges.SelectedChangesGroupInfo info)
        {
            FilterMenuActions result = BuildMenuActions(info.FilterInfo);

            if (info.SelectedCount > 0)
            {
                result.Operations = GetAvailableMenuOperations(
                    info.IsAnyPrivateSelected, info.IsAnyDirectorySelected);
            }
            return result;
        }

        public static FilterMenuActions GetMenuActions(
            BrowseRepository.SelectedBrowseRepositoryGroupInfo info)
        {
            FilterMenuActions result = BuildMenuActions(info.FilterInfo);

            // Passes false for the private flag, so only the cloak and hide-changed operations can
            // be offered here.
            if (info.SelectedItemsCount > 0)
            {
                result.Operations = GetAvailableMenuOperations(
                    false, info.IsDirectorySelection);
            }
            return result;
        }

        static FilterMenuActions BuildMenuActions(FilesFilterPatternsInfo info)
        {
            // Name and full path fall back only when null, while the extension also falls back
            // when empty. For a CommonExtension of .cs the label is *.cs.
            string filterByName = info.CommonName ??
                PlasticLocalization.GetString(PlasticLocalization.Name.UsingItemName);

            string filterByExtension = string.IsNullOrEmpty(info.CommonExtension) ?
                PlasticLocalization.GetString(PlasticLocalization.Name.UsingItemExtension) :
                string.Format("*{0}", info.CommonExtension);

            string filterByFullPath = info.CommonFullPath ??
                PlasticLocalization.GetString(PlasticLocalization.Name.UsingItemFullPath);
                
            string ignoredTitle = info.IsAnyIgnoredSelected ?
                PlasticLocalization.GetString(PlasticLocalization.Name.MenuRemoveFromIgnoreList) :
                PlasticLocalization.GetString(PlasticLocalization.Name.MenuAddToIgnoreList);

            string cloakedTitle = info.IsAnyCloakedSelected ?
                PlasticLocalization.GetString(PlasticLocalization.Name.MenuRemoveFromCloakedList) :
                PlasticLocalization.GetString(PlasticLocalization.Name.MenuAddToCloakedList);

            string hiddenChangesTitle = info.IsAnyHiddenChangedSelected ?
                PlasticLocalization.GetString(PlasticLocalization.Name.MenuRemoveFromHiddenChangesList) :
                PlasticLocalization.GetString(PlasticLocalization.Name.MenuAddToHiddenChangesList);

            return new FilterMenuActions {
                FilterByName = filterByName,
                FilterByExtension = filterByExtension,
                FilterByFullPath = filterByFullPath,
                IgnoredTitle = ignoredTitle,
                CloakedTitle = cloakedTitle,
                HiddenChangesTitle = hiddenChangesTitle
            };
        }

        /// <summary>
        /// Private selections can only be ignored, and non-private ones only cloaked or hidden. The
        /// by-extension variants are dropped when any directory is selected. For example, a private
        /// file gives Ignore and IgnoreByExtension, and a non-private directory gives Cloak and
        /// HideChanged.
        /// </summary>
        static FilterMenuOperations GetAvailableMenuOperations(
            bool isAnyPrivateSelected, bool isAnyDirectorySelected)
        {
            FilterMenuOperations operations = FilterMenuOperations.None;

            if (isAnyPrivateSelected)
            {
                operations |= FilterMenuOperations.Ignore;
                
                if (!isAnyDirectorySelected)
                    operations |= FilterMenuOperations.IgnoreByExtension;

                return operations;
            }

            operations |= FilterMenuOperations.Cloak;
            operations |= FilterMenuOperations.HideChanged;

            if (!isAnyDirectorySelected)
            {
                operations |= FilterMenuOperations.CloakByExtension;
                operations |= FilterMenuOperations.HideChangedByExtension;
            }

            return operations;
         }
    }

    /// <summary>
    /// Menu labels and enabled operations produced by FilterMenuUpdater. Operations starts at None,
    /// so a selection that never sets it offers no operations.
    /// </summary>
    public class FilterMenuActions
    {
        public string FilterByName;
        public string FilterByExtension;
        public string FilterByFullPath;
        public string IgnoredTitle;
        public string CloakedTitle;
        public string HiddenChangesTitle;
        public FilterMenuOperations Operations = FilterMenuOperations.None;
    }

    /// <summary>
    /// Selection facts that BuildMenuActions turns into labels. A null common name or full path, or
    /// a null or empty common extension, makes the menu show a generic label instead.
    /// </summary>
    public class FilesFilterPatternsInfo
    {
        public bool IsAnyIgnoredSelected;
        public bool IsAnyCloakedSelected;
        public bool IsAnyHiddenChangedSelected;
        public string CommonName;
        public string CommonExtension;
        public string CommonFullPath;
    }
}
