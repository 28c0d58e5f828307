// Stand-in for the client core's API holder (Codice.Client.BaseCommands.Plastic): the workspace's server and
// the licence data the server answers with.
using Codice.Client.Commands;
using Codice.Client.Common;
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public static class Plastic
    {
        public static readonly ClientAPI API = new ClientAPI();

        public class ClientAPI
        {
            public RepositorySpec GetRepositorySpec(WorkspaceInfo wkInfo)
            {
                return SelectorHandler.Get().GetRepositorySpec(wkInfo);
            }

            public LicenseData GetLicenseData(string server)
            {
                return CmConnection.Get().GetInfoHandler(server).GetLicenseData();
            }
        }
    }
}
