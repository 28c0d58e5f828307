using Codice.CM.Common;
using Codice.Client.Common;
using Codice.Utils;

namespace PlasticGui.WorkspaceWindow.Items
{
    public static class GetFilePlasticLink
    {
        private const string PLASTIC_PREFIX = "plastic://";

        const string CHANGESETS = "changesets";
        const string BRANCHES = "branches";
        const string REPOS = "repos";
        const string PATH = "path";

        public static string FromPath(string wkPath, RepositorySpec repSpec, string fullPath)
        {
            string server = GetServer.FromRepositorySpec(repSpec);

            string encodedPath = GetEncodedPath(wkPath, fullPath);

            return string.Concat(
                PLASTIC_PREFIX,
                server,
                "/",
                REPOS,
                "/",
                HttpUtility.UrlEncode(repSpec.Name),
                "/",
                PATH,
                "/",
                encodedPath.Replace("%2f", "/"));
        }

        public static string FromPathOnBranch(string wkPath, RepositorySpec repSpec, string branch, string fullPath)
        {
            string server = GetServer.FromRepositorySpec(repSpec);

            string encodedPath = GetEncodedPath(wkPath, fullPath);

            return string.Concat(
                PLASTIC_PREFIX,
                server,
                "/",
                REPOS,
                "/",
                HttpUtility.UrlEncode(repSpec.Name),
                "/",
                BRANCHES,
                "/",
                branch.TrimStart('/'),
                "/",
                PATH,
                "/",
                encodedPath.Replace("%2f", "/"));
        }

        public static string FromPathOnChangeset(string wkPath, RepositorySpec repSpec, string cset, string fullPath)
        {
            string server = GetServer.FromRepositorySpec(repSpec);

            string encodedPath = GetEncodedPath(wkPath, fullPath);

            return string.Concat(
                PLASTIC_PREFIX,
                server,
                "/",
                REPOS,
                "/",
                HttpUtility.UrlEncode(repSpec.Name),
                "/",
                CHANGESETS,
                "/",
                cset,
                "/",
                PATH,
                "/",
                encodedPath.Replace("%2f", "/"));
        }

        static string GetEncodedPath(string wkPath, string fullPath)
        {
            // Maps the workspace file path to its repository path and drops the leading '/' before
            // encoding, so the link does not contain "path//".
            return HttpUtility.UrlEncode(
                WorkspacePath.CmPathFromWorkspacePath(
                    fullPath, wkPath).TrimStart('/'));
        }
    }
}
