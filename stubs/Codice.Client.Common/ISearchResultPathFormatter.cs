// Stand-in for ISearchResultPathFormatter of the client core (Codice.Client.Common): the path a search result is shown with.
namespace Codice.Client.Common
{
    public interface ISearchResultPathFormatter
    {
        string GetPath(PathSearchResult searchResult);
    }
}
