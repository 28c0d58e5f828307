// Stand-in for LockOwnerNameResolver of the client core (Codice.Client.Common.Locks): the name of a lock's owner
// (the stand-in server's SEIDs carry the user name).
using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.Common.Locks
{
    public class LockOwnerNameResolver
    {
        public string GetSeidName(string seidData)
        {
            return RepositoryServer.Get().GetUserName(new SEID(seidData));
        }
    }
}
