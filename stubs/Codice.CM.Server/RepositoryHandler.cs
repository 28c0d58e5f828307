// Stand-in for the repository server's repository handler (Codice.CM.Server): answers from the in-process store.
using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class RepositoryHandler : IRepositoryHandler
    {
        public RepositoryHandler(string server)
        {
            mServer = server;
        }

        public RepositoryInfo GetRepositoryInfo(string repName)
        {
            return RepositoryServer.Get().GetRepository(mServer, repName).Info;
        }

        readonly string mServer;
    }
}
