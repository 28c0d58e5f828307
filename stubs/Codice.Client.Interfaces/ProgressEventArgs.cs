// Stand-in for ProgressEventArgs of the client core (Codice.Client.Interfaces): a progress message, and the
// receiver's answer whether the operation is to be cancelled.
namespace Codice.Client.Interfaces
{
    public class ProgressEventArgs
    {
        public ProgressEventArgs(string message)
        {
            Message = message;
        }

        public readonly string Message;

        public bool Cancel;
    }
}
