// Stand-in for RepositorySpecResolverProvider of the client core (Codice.Client.Common), which is not part of this project.
using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common
{
    public class RepositorySpecResolverProvider : IRepositorySpecResolver
    {
        public static RepositorySpecResolverProvider Get()
        {
            return mInstance;
        }

        public RepositoryInfo GetRepInfo(RepositorySpec repSpec)
        {
            return RepositoryServer.Get().GetRepository(repSpec.Server, repSpec.Name).Info;
        }

        static readonly RepositorySpecResolverProvider mInstance = new RepositorySpecResolverProvider();
    }
}
