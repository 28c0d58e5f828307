/*
 * Builds a repository spec from a URI, taking the repository name from the path and the server
 * from the authority. The name is made of the URL-decoded segments between 'repos/' and the first
 * known section keyword. The server string is normalized and then passed to the API's user-input
 * resolver.
 */
using System;
using System.Collections.Generic;

using Codice.Utils;
using Codice.CM.Common;

namespace PlasticGui
{
    public static class CreateRepSpecFromUri
    {
        public static RepositorySpec GetRepSpecFromUri(Uri uri)
        {
            return RepositorySpec.BuildFromNameAndResolvedServer(
                GetRepNameFromUri(uri),
                GetServerNameFromUri(uri));
        }

        static string GetRepNameFromUri(Uri uri)
        {
            // Example: the path /repos/team/game/branches/main has the segments '/', 'repos/',
            // 'team/', 'game/', 'branches/', 'main'. repsIndex is 1 and the end index is 4, so the
            // result is 'team/game'.
            int repsIndex = Array.IndexOf<string>(uri.Segments, "repos/");
            if (repsIndex < 0) return null;

            int endRepNameIndex = GetRepositoryNameEndIndex(uri);
            if (endRepNameIndex < 0) return null;

            string repName = HttpUtility.UrlDecode(uri.Segments[repsIndex + 1].Trim('/'));

            for (int i = repsIndex + 2; i < endRepNameIndex; i++)
            {
                repName = repName + "/" + HttpUtility.UrlDecode(uri.Segments[i].Trim('/'));
            }
            return repName;
        }

        static int GetRepositoryNameEndIndex(Uri uri)
        { 
            // Sections are tried in array order, not path order. When none is present, the name
            // runs to the last segment.
            foreach (string uriSection in mUriSections)
            {
                int sectionIndex = Array.IndexOf<string>(uri.Segments, uriSection + "/");
                if (sectionIndex >= 0)
                    return sectionIndex;
            }

            return uri.Segments.Length;
        }

        static string GetServerNameFromUri(Uri uri)
        {
            string prefix = string.Empty;

            // An 'ssl' or 'udt' authority means the real host follows. The marker is stripped from
            // the URI and kept as a protocol prefix.
            if (uri.Authority == "ssl")
            {
                prefix = "ssl://";
                uri = new Uri(uri.AbsoluteUri.Replace("ssl//", ""));
            }

            if (uri.Authority == "udt")
            {
                prefix = "udt://";
                uri = new Uri(uri.AbsoluteUri.Replace("udt//", ""));
            }

            // When no explicit port is given, the last dot of the authority becomes '@', so 'a.b'
            // turns into 'a@b'.
            string host = uri.Port <= 0 && uri.Authority.Contains(".")
                ? uri.Authority.Remove(uri.Authority.LastIndexOf("."), 1).Insert(uri.Authority.LastIndexOf("."), "@")
                : uri.Authority;

            return Plastic.API.ResolveServerFromUserInput(prefix + host);
        }

        static readonly string[] mUriSections = new string[] { "branches", "changesets", "labels", "shelvesets", "path", "code-reviews", "merge-requests" };
    }
}
