// Stand-in for ISearchProviderFactory of the client core (Codice.Client.Common): hands out the search of a workspace for a search type.
using Codice.CM.Common;

namespace Codice.Client.Common
{
    public interface ISearchProviderFactory
    {
        void SetSearchProvider(ISearchProvider defaultSearchProvider);
        WorkspaceInfo GetWorkspace();
        ISearchProvider GetSearchProvider(SearchType type);
    }
}
