// Stand-in for IMarkerHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using Codice.CM.Common;

namespace Codice.CM.Interfaces
{
    public interface IMarkerHandler
    {
        void DeleteMarker(RepId repId, long markerId);

        bool CheckMarkerExists(RepId id, MarkerInfo mkInfo);
    }
}
