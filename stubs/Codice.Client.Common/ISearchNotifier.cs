// Stand-in for ISearchNotifier of the client core (Codice.Client.Common): receives the results of a search and can cancel it.
namespace Codice.Client.Common
{
    public interface ISearchNotifier
    {
        bool IsCancelled();
        void NotifySearchResult(PathSearchResult result);
    }
}
