/*
 * Supplies the cell text for the search-results list. The name column reuses the
 * configuration-tree view's item-column text for the result's node, the container-folder column
 * shows the result's first parameter, and any other column is empty.
 */
using Codice.Client.Common.GameUI;

using PlasticGui;

using GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Configuration;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    public static class SearchResultsInfoView
    {
        public static string GetColumnText(
            ConfigurationTreeSearchResult searchResult, string identifier)
        {
            if (identifier == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
            {
                return ConfigurationTreeInfoView.GetColumnText(
                    searchResult.Node, null,
                    PlasticLocalization.GetString(PlasticLocalization.Name.ItemColumn));
            }

            if (identifier == PlasticLocalization.GetString(PlasticLocalization.Name.ContainerFolderColumn))
            {
                // Requires Parameters to hold at least one entry, because it is read with no null
                // or length check.
                return searchResult.Parameters[0];
            }

            return string.Empty;
        }
    }
}
