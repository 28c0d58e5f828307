// Stand-in for IRepositoryHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface IRepositoryHandler
    {
        RepositoryInfo GetRepositoryInfo(string repName);
    }
}
