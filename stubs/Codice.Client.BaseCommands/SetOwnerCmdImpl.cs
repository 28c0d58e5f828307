// Stand-in for SetOwnerCmdImpl of the client core (Codice.Client.BaseCommands): changes the owner of an object with an ACL.
using Codice.Client.Commands;
using Codice.CM.Common;
using Codice.CM.Server;

namespace Codice.Client.BaseCommands
{
    public class SetOwnerCmdImpl
    {
        public SetOwnerCmdImpl(ICmdNotifier notifier)
        {
        }

        public void SetOwner(string server, ObjectInfo objectInfo, SEID owner)
        {
            AclStore.Get().SetOwner(server, objectInfo, owner);
        }
    }
}
