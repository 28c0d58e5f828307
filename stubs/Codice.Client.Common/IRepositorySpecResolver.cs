// Stand-in for IRepositorySpecResolver of the client core (Codice.Client.Common): repository data of a spec.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public interface IRepositorySpecResolver
    {
        RepositoryInfo GetRepInfo(RepositorySpec repSpec);
    }
}
