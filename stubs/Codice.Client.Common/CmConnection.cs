// Stand-in for CmConnection of the client core (Codice.Client.Common): hands out the handlers of the in-process repository server and workspace server.
using Codice.Client.Commands;
using Codice.CM.WorkspaceServer;

namespace Codice.Client.Common
{
    public class CmConnection
    {
        public static CmConnection Get()
        {
            return mInstance;
        }

        public IWorkspaceTreeHandler GetWorkspaceTreeHandler()
        {
            return mWorkspaceTreeHandler;
        }

        readonly IWorkspaceTreeHandler mWorkspaceTreeHandler = new WorkspaceTreeHandler();

        static readonly CmConnection mInstance = new CmConnection();
    }
}
