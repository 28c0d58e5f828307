// Stand-in for CancelToken of the client core (Codice.Utils), which is not part of this project.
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

        bool mbCancelled;
    }
}
