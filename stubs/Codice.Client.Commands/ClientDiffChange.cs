// Stand-in for the change of a ClientDiff in an older client core (Codice.Client.Commands): the repository item it changes.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public class ClientDiffChange
    {
        public RepObjectInfo RepItem;
    }
}
