// Stand-in for BuildSelectedItemsCache of the client core (Codice.Client.GameUI.Update).
using System.Collections.Generic;

using Codice.CM.Common;

namespace Codice.Client.GameUI.Update
{
    public static class BuildSelectedItemsCache
    {
        public static SelectedItemsCache FromWorkspace(WorkspaceInfo wkInfo, List<string> selectedPaths)
        {
            return new SelectedItemsCache(selectedPaths);
        }
    }
}
