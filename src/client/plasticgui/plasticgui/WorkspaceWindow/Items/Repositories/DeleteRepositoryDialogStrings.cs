/*
 * Builds the localized texts of the dialog that confirms deleting repositories, using singular or
 * plural wording depending on how many names are passed.
 */
using System.Collections.Generic;
using System.Text;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public static class DeleteRepositoryDialogStrings
    {
        public static string GetTitleLabel()
        {
            return PlasticLocalization.GetString(PlasticLocalization.Name.DeleteRepositoryTitle);
        }

        public static string GetCannotUndoLabel()
        {
            return PlasticLocalization.GetString(PlasticLocalization.Name.DeleteCannotUndo);
        }

        public static string GetWarningLabel(IList<string> repositoryNames)
        {
            // A single name is inserted into the singular warning; any other count, zero included,
            // takes the plural path below.
            if (repositoryNames.Count == 1)
                return PlasticLocalization.GetString(PlasticLocalization.Name.DeleteRepositoryWarningText, repositoryNames[0]);

            StringBuilder reposSb = new StringBuilder();

            // The leading blank line and one new line per name put each name on its own line,
            // indented six spaces, under the plural warning; for names a and b the suffix is a
            // newline, then a newline and six spaces and a, then a newline and six spaces and b.
            reposSb.AppendLine();

            foreach (string repo in repositoryNames)
            {
                reposSb.AppendLine();
                reposSb.Append("      ");
                reposSb.Append(repo);
            }

            return PlasticLocalization.GetString(PlasticLocalization.Name.DeleteRepositoriesWarningText)
                + reposSb;
        }

        public static string GetConfirmDeleteLabel(IList<string> repositoryNames)
        {
            if (repositoryNames.Count == 1)
                return PlasticLocalization.GetString(PlasticLocalization.Name.DeleteRepositoryConfirmText);

            return PlasticLocalization.GetString(PlasticLocalization.Name.DeleteRepositoriesConfirmText,
                PlasticLocalization.GetString(PlasticLocalization.Name.DeleteRepositoryConfirmEntry));
        }

        /// <summary>
        /// This is the text the user must type to confirm: the repository name itself for one
        /// repository, otherwise the same localized entry that GetConfirmDeleteLabel inserts into
        /// its plural prompt.
        /// </summary>
        public static string GetRequiredConfirmationText(IList<string> repositoryNames)
        {
            if (repositoryNames.Count == 1)
                return repositoryNames[0];

            return PlasticLocalization.GetString(PlasticLocalization.Name.DeleteRepositoryConfirmEntry);
        }
    }
}
