// Stand-in for PlasticThreadFactory of the client core (Codice.Utils): background threads of the GUI.
using System.Threading;

namespace Codice.Utils
{
    public static class PlasticThreadFactory
    {
        public static Thread CreateNewThread(ThreadStart start)
        {
            Thread result = new Thread(start);
            result.IsBackground = true;
            return result;
        }
    }
}
