using Codice.Client.Common;
using Codice.CM.Common;
using Codice.Utils;

namespace GluonGui.WorkspaceWindow.Views
{
    public static class GetFilePlasticLink
    {
        public static string From(
            string wkPath, RepositorySpec repSpec, string cset, string fullPath)
        {
            string server = GetServer.FromRepositorySpec(repSpec);

            string cmPath = HttpUtility.UrlEncode(
                WorkspacePath.CmPathFromWorkspacePath(fullPath, wkPath).TrimStart('/'));

            // Any slash that encoding turned into lowercase "%2f" is changed back to "/", so the
            // path keeps its segments, e.g. "Assets/a.png" stays "Assets/a.png".
            return PLASTIC_PREFIX + server + "/" + REPOS + "/" +
                HttpUtility.UrlEncode(repSpec.Name) + "/" + CHANGESETS + "/"
                + cset + "/" + PATH + "/" + cmPath.Replace("%2f", "/") + "?ui=gluon";
        }

        const string PLASTIC_PREFIX = "plastic://"; 
        const string CHANGESETS = "changesets";
        const string REPOS = "repos";
        const string PATH = "path";
    }
}
