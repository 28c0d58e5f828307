// Stand-in for PlasticThreadPool of the client core (Codice.Client.Common.Threading): like ThreadWaiter here, it runs
// the work on the calling thread.
using System.Threading;

namespace Codice.Client.Common.Threading
{
    public static class PlasticThreadPool
    {
        public static void Run(WaitCallback callback, object state)
        {
            callback(state);
        }
    }
}
