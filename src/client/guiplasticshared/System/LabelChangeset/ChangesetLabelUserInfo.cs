/*
 * Builds the localized explanation for labelling a changeset.
 */
using Codice.Client.Common;
using Codice.CM.Common;

using PlasticGui;

namespace PlasticGui.WorkspaceWindow.QueryViews.Changesets
{
    public class ChangesetLabelUserInfo
    {
        public static string GetExplanation(
            RepositorySpec repSpec,
            string branchName,
            ChangesetInfo changesetInfo)
        {
            // The template gets spec-style arguments, e.g. changeset 42 on branch main gives cs:42
            // and br:main.
            return string.Format(
                PlasticLocalization.GetString(
                    PlasticLocalization.Name.LabelChangesetExplanation),
                "cs:" + changesetInfo.ChangesetId.ToString(),
                "br:" + branchName,
                "rep:" + repSpec.ToDisplayString());
        }
    }
}
