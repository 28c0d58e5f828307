/*
 * Matches a whole link that ends in /repos/ and a slash-free repository name, with an optional
 * Gluon suffix; a null link throws.
 */
using System.Text.RegularExpressions;

namespace PlasticGui
{
// Check if pattern is: plastic://cloud/repos/RepName
    public class IsRepositoryPlasticLink
    {
        public static bool Check(string plasticlink)
        {
            return RepoPattern.IsMatch(plasticlink);
        }

        static readonly Regex RepoPattern = new Regex(
            "^plastic://(?<repo>.+)/repos/(?<repository>[^/]+)(" + Regex.Escape(IsPlasticLink.GLUON_SUFFIX) + ")?$");
    }
}
