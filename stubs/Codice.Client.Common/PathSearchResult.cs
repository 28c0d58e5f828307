// Stand-in for PathSearchResult of the client core (Codice.Client.Common): an item found by a search.
namespace Codice.Client.Common
{
    public class PathSearchResult
    {
        public PathSearchResult(string name, string[] parameters, string fullPath, bool isDirectory)
        {
            Name = name;
            Parameters = parameters;
            FullPath = fullPath;
            IsDirectory = isDirectory;
        }

        public readonly string Name;
        public readonly string[] Parameters;
        public readonly string FullPath;
        public readonly bool IsDirectory;
    }
}
