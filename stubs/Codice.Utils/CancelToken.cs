// Stand-in for CancelToken of the client core (Codice.Utils): lets a running operation be cancelled.
namespace Codice.Utils
{
    public class CancelToken
    {
        public bool IsCancelled()
        {
            return mbCancelled;
        }

        public void Cancel()
        {
            mbCancelled = true;
        }

        volatile bool mbCancelled;
    }
}
