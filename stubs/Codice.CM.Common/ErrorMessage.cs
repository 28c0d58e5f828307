// Stand-in for ErrorMessage of the client core (Codice.CM.Common): an error about a path.
namespace Codice.CM.Common
{
    public class ErrorMessage
    {
        public ErrorMessage()
        {
        }

        public ErrorMessage(string path, string message)
        {
            Path = path;
            Message = message;
        }

        public void UpdatePath(string path)
        {
            Path = path;
        }

        public string Path;
        public string Message;
    }
}
