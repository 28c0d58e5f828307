// Stand-in for IPlasticTimer of the client core (Codice.Client.Common): a timer the window hands in.
namespace Codice.Client.Common
{
    public interface IPlasticTimer
    {
        void Start();
        void Stop();
    }
}
