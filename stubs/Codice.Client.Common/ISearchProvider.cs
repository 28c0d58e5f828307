// Stand-in for ISearchProvider of the client core (Codice.Client.Common): searches items whose name or path matches a pattern.
namespace Codice.Client.Common
{
    public interface ISearchProvider
    {
        void StartSearch(string searchPattern, ISearchNotifier searchNotifier);
    }
}
