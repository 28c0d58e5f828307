/*
 * Chooses a search provider by search type. ExcludePrivate returns the provider injected through
 * SetSearchProvider, so that call must come first or null is returned. Any other type gets a new
 * searcher bound to the stored workspace, and that searcher also walks private items.
 */
using Codice.CM.Common;
using Codice.Client.Common;

using PlasticGui.WorkspaceWindow.Items;

namespace GluonGui.WorkspaceWindow.Views.WorkspaceExplorer.Search
{
    public class SearchProviderFactory : ISearchProviderFactory
    {
        public SearchProviderFactory(WorkspaceInfo wkInfo)
        {
            mWkInfo = wkInfo;
        }

        public void SetSearchProvider(ISearchProvider defaultSearchProvider)
        {
            mDefaultSearchProvider = defaultSearchProvider;
        }

        public WorkspaceInfo GetWorkspace()
        {
            return mWkInfo;
        }

        public ISearchProvider GetSearchProvider(SearchType type)
        {
            // Only ExcludePrivate reuses a shared instance; every other request allocates a fresh
            // searcher.
            if (type == SearchType.ExcludePrivate)
                return mDefaultSearchProvider;
            else
                return new PrivateConfigurationTreeNodeSearcher(mWkInfo);
        }

        WorkspaceInfo mWkInfo;
        ISearchProvider mDefaultSearchProvider;
    }
}
