// Stand-in for MergeDataStoreFactory of the workspace server (Codice.CM.WorkspaceServer.DataStore.Merge).
using Codice.CM.Common;

namespace Codice.CM.WorkspaceServer.DataStore.Merge
{
    public static class MergeDataStoreFactory
    {
        public static ChangedItemsMergesFinder BuildChangedItemsMergesFinder(WorkspaceInfo wkInfo)
        {
            return new ChangedItemsMergesFinder(wkInfo);
        }
    }
}
