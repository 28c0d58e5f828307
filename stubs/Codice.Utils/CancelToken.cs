// Stand-in for CancelToken of the client core (Codice.Utils): lets a running operation be cancelled.
namespace Codice.Utils
{
    public class CancelToken
    {
        public void Cancel()
        {
            mIsCancelled = true;
        }

        public bool IsCancelled()
        {
            return mIsCancelled;
        }

        volatile bool mIsCancelled;
    }
}
