// Stand-in for IPlasticTimer of the client core (Codice.Client.Common.Threading): a timer the window hands in.
namespace Codice.Client.Common.Threading
{
    public interface IPlasticTimer
    {
        void Start();
        void Stop();
    }
}
