// Stand-in for GetServer of the client core (Codice.Client.Common): the server a repository spec names, as links write it.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public static class GetServer
    {
        public static string FromRepositorySpec(RepositorySpec repSpec)
        {
            return repSpec.Server;
        }
    }
}
