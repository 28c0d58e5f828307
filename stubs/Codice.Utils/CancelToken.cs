// Stand-in for CancelToken of the client core (Codice.Utils), which is not part of this project.
namespace Codice.Utils
{
    public class CancelToken
    {
        public void Cancel()
        {
            mbIsCancelled = true;
        }

        public bool IsCancelled()
        {
            return mbIsCancelled;
        }

        volatile bool mbIsCancelled;
    }
}
