// Stand-in for ISelectorHandler of the client core (Codice.CM.Interfaces), which is not part of this project.
using Codice.CM.Common;
using Codice.CM.Common.Selectors;

namespace Codice.CM.Interfaces
{
    public interface ISelectorHandler
    {
        WorkspaceSelector GetSelectorFromText(string selectorText, bool bResolveRepSpec);

        RepositoryInfo GetTargetRepInfo(WorkspaceInfo wkInfo);
    }
}
