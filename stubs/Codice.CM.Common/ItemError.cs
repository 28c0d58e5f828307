// Stand-in for ItemError of the client core (Codice.CM.Common), an error of an item in an operation.
namespace Codice.CM.Common
{
    public class ItemError
    {
        public ItemError(string path, string error)
        {
            Path = path;
            Error = error;
        }

        public readonly string Path;
        public readonly string Error;
    }
}
