// Stand-in for the repository server's label handler (Codice.CM.Server): answers from the in-process store.
using Codice.CM.Common;
using Codice.CM.Interfaces;

namespace Codice.CM.Server
{
    public class MarkerHandler : IMarkerHandler
    {
        public MarkerHandler(string server)
        {
            mServer = server;
        }

        public void DeleteMarker(RepId repId, long markerId)
        {
            GetRepository(repId).DeleteLabel(markerId);
        }

        public bool CheckMarkerExists(RepId id, MarkerInfo mkInfo)
        {
            return GetRepository(id).FindLabel(mkInfo.Name) != null;
        }

        RepositoryData GetRepository(RepId repId)
        {
            return RepositoryServer.Get().GetRepository(mServer, repId);
        }

        readonly string mServer;
    }
}
