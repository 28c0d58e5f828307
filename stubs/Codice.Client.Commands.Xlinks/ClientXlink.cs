// Stand-in for ClientXlink of the client core (Codice.Client.Commands.Xlinks), which is not part of this project.
using System;

using Codice.CM.Common.Tree;

namespace Codice.Client.Commands.Xlinks
{
    public class ClientXlink : Xlink
    {
        public static bool IsClientXlink(Xlink xlink)
        {
            return xlink is ClientXlink;
        }

        public bool IsUnresolved;

        public string GetReadableSpec()
        {
            return "cs:" + ChangesetId;
        }

        public long ChangesetId;

        public static bool IsUnresolvedClientXlink(Xlink xlink)
        {
            ClientXlink clientXlink = xlink as ClientXlink;
            return clientXlink != null && clientXlink.IsUnresolved;
        }
    }
}
