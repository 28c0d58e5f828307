/*
 * Builds the text that records what a new branch starts from: a changeset on a parent branch, as
 * "<changesetStr> on br:<branch>@rep:<repository>", or a label, as "lb:<label> of
 * rep:<repository>". The repository part comes from ToDisplayString.
 */
using Codice.Client.Common;
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.QueryViews.Branches
{
    public class BranchCreationUserInfo
    {
        public static string GetFromObjectString(
            RepositorySpec repSpec,
            BranchInfo parentBranchInfo,
            string changesetStr)
        {
            return string.Format("{0} on {1}@{2}",
                changesetStr,
                "br:" + parentBranchInfo.BranchName,
                "rep:" + repSpec.ToDisplayString());
        }

        public static string GetFromObjectString(
            RepositorySpec repSpec,
            MarkerInfo labelInfo)
        {
            return string.Format("{0} of {1}",
                "lb:" + labelInfo.Name,
                "rep:" + repSpec.ToDisplayString());
        }
    }
}
