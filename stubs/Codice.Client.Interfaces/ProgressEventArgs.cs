// Stand-in for ProgressEventArgs of the client core (Codice.Client.Interfaces): a progress message.
namespace Codice.Client.Interfaces
{
    public class ProgressEventArgs
    {
        public ProgressEventArgs(string message)
        {
            Message = message;
        }

        public readonly string Message;
    }
}
