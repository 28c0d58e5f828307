// Stand-in for ProgressStatus of the client core (Codice.Client.BaseCommands.Differences): the progress of a long
// diff calculation, which the window shows and may cancel.
using Codice.Utils;

namespace Codice.Client.BaseCommands.Differences
{
    public class ProgressStatus
    {
        public CancelToken CancelToken = new CancelToken();
        public string StatusMessage;
        public int TotalWork;
        public int WorkDone;

        public bool IsCancelled()
        {
            return CancelToken.IsCancelled();
        }

        public void SetStatusMessage(string message)
        {
            StatusMessage = message;
        }

        public void SetTotalWork(int totalWork)
        {
            TotalWork = totalWork;
            WorkDone = 0;
        }

        public void IncremetWorkDone()
        {
            WorkDone++;
        }

        public void CompleteWork(string message)
        {
            StatusMessage = message;
            WorkDone = TotalWork;
        }
    }
}
