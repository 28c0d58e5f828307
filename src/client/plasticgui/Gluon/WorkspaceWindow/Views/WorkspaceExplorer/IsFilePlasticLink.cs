/*
 * Recognises file-link arguments and uses regular expressions to pull the path, branch and
 * changeset out of a link URI. Each getter returns null when its marker is absent.
 */
using System;
using System.Text.RegularExpressions;

using Codice.Utils;

namespace PlasticGui.Gluon.WorkspaceWindow.Views.WorkspaceExplorer
{
    public static class IsFilePlasticLink
    {
        public static bool FromArgs(string arg)
        {
            return PlasticFileLinkPattern.IsMatch(arg);
        }

        public static string GetPathFromUri(Uri uri)
        {
            Match match = Regex.Match(uri.AbsoluteUri, "/path(/[^?]*)?");
            if (!match.Success)
                return null;

            string path = match.Groups[1].Value;
            // Example: a URI ending in "/path" gives "/", and one ending in
            // "/path/dir%20a/f.txt?x=1" gives "/dir a/f.txt". The query part is never included.
            return string.IsNullOrEmpty(path) ? "/" : HttpUtility.UrlDecode(path);
        }

        public static string GetBranchFromUri(Uri uri)
        {
            Match match = Regex.Match(uri.AbsoluteUri, @"/branches/([^/]+(?:/[^/]+)*)/path");
            // Example: ".../branches/main/task/path/f.txt" gives "/main/task".
            return match.Success ? "/" + HttpUtility.UrlDecode(match.Groups[1].Value) : null;
        }

        public static string GetChangesetFromUri(Uri uri)
        {
            Match match = Regex.Match(uri.AbsoluteUri, @"/changesets/(\d+)/path");
            return match.Success ? match.Groups[1].Value : null;
        }

        static readonly Regex PlasticFileLinkPattern = new Regex(@"^plastic://(?<repo>.+)/repos/(?<repository>.+)(/(?<type>[^/]+))?(/(?<id>[^/]+))?/path/(?<path>.+)(\?ui=gluon)?$");
    }
}
