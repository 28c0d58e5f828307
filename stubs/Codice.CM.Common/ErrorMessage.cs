// Stand-in for ErrorMessage of the client core (Codice.CM.Common), which is not part of this project.
namespace Codice.CM.Common
{
    public class ErrorMessage
    {
        public string Path;
    }
}
