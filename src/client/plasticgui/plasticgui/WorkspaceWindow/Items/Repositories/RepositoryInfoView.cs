/*
 * Produces the text shown in each repository table column, identifying the column by comparing its
 * identifier with the localized header strings.
 */
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public class RepositoryInfoView
    {
        public static string GetColumnText(
            string columnIdentifier,
            RepositoryInfo repInfo)
        {
            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.NameColumn))
                return GetRepositoryName(repInfo);

            if (columnIdentifier == PlasticLocalization.GetString(PlasticLocalization.Name.ServerColumn))
                return ResolveServer.ToDisplayString(repInfo.Server);

            // An unknown column identifier yields an empty string rather than an error.
            return string.Empty;
        }

        static string GetRepositoryName(RepositoryInfo repInfo)
        {
            if (!RepositoryInfo.IsDeleted(repInfo))
                return repInfo.Name;

            // A deleted repository shows its clean name followed by the localized deleted marker
            // in parentheses.
            return string.Format("{0} ({1})",
                RepositoryInfo.GetDeletedRepoCleanName(repInfo),
                PlasticLocalization.GetString(PlasticLocalization.Name.Deleted));
        }
    }
}
