/*
 * Builds a revision spec string from a revision's id and a repository's name and server.
 */
using Codice.CM.Common;

namespace PlasticGui
{
    public partial class PlasticAPI
    {
        static string GetRevSpec(RevisionInfo revInfo, RepositorySpec repSpec)
        {
            if (revInfo == null)
                return null;

            // Example: revision id 42 in repository name r on server s gives
            // revid:42@rep:r@repserver:s.
            return string.Format("revid:{0}@rep:{1}@repserver:{2}",
                revInfo.Id, repSpec.Name, repSpec.Server);
        }
    }
}
