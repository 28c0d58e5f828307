// Stand-in for RepositoryServerInfo of the client core (Codice.Client.BaseCommands): a repository server as an object with an ACL.
using Codice.CM.Common;

namespace Codice.Client.BaseCommands
{
    public class RepositoryServerInfo : ObjectInfo
    {
        public RepositoryServerInfo(string server)
        {
            Server = server;
        }

        public readonly string Server;
    }
}
