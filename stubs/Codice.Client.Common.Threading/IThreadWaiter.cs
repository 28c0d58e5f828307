// Stand-in for IThreadWaiter of the client core (Codice.Client.Common.Threading): runs an operation and then its after-action.
using System;

namespace Codice.Client.Common.Threading
{
    public interface IThreadWaiter
    {
        Exception Exception { get; }

        void Execute(
            PlasticThreadOperationDelegate threadOperationDelegate,
            PlasticThreadOperationDelegate afterOperationDelegate);

        void Execute(
            PlasticThreadOperationDelegate threadOperationDelegate,
            PlasticThreadOperationDelegate afterOperationDelegate,
            PlasticThreadOperationDelegate timerTickDelegate);
    }
}
