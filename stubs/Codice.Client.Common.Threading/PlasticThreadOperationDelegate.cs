// Stand-in for PlasticThreadOperationDelegate of the client core (Codice.Client.Common.Threading): the work and after-actions ThreadWaiter runs.
namespace Codice.Client.Common.Threading
{
    public delegate void PlasticThreadOperationDelegate();
}
