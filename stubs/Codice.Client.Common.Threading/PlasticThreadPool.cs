// Stand-in for the client core's thread pool (Codice.Client.Common.Threading): runs work on the
// .NET thread pool.
using System.Threading;

namespace Codice.Client.Common.Threading
{
    public static class PlasticThreadPool
    {
        public static void Run(WaitCallback callback, object state)
        {
            ThreadPool.QueueUserWorkItem(callback, state);
        }
    }
}
