// Stand-in for SelectorHandler of the client core (Codice.Client.Commands), which is not part of this project.
using Codice.CM.Common;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.Commands
{
    public class SelectorHandler
    {
        public static SelectorHandler Get()
        {
            return mInstance;
        }

        public RepositorySpec GetRepositorySpec(WorkspaceInfo wkInfo)
        {
            return WorkspaceStore.GetRepositorySpec(wkInfo);
        }

        static readonly SelectorHandler mInstance = new SelectorHandler();
    }
}
