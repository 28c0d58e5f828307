using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Home.Repositories
{
    public static class GetRepositoryPlasticLink
    {
        public static string FromRepositorySpec(RepositorySpec repSpec, bool isGluon)
        {
            string server = GetServer.FromRepositorySpec(repSpec);

            // Only the repository name is URL encoded; the server is inserted exactly as GetServer
            // returns it.
            string result = PLASTIC_PREFIX + server + "/" +
                REPOS + "/" + HttpUtility.UrlEncode(repSpec.Name);

            if (isGluon)
                result += GLUON_QUERY;

            return result;
        }

        const string PLASTIC_PREFIX = "plastic://";
        const string REPOS = "repos";
        const string GLUON_QUERY = "?ui=gluon";
    }
}
