// Stand-in for RevisionDataHandler of the client core (Codice.Client.BaseCommands), the children of a directory revision, from the server.
using System;

using Codice.CM.Common;
using Codice.CM.Interfaces;
using Codice.Client.Commands;

namespace Codice.Client.BaseCommands
{
    public static class RevisionDataHandler
    {
        public static ChildItem[] GetDirectoryRevisionData(IItemHandler itemHandler, RepId repId, long dirRevisionId)
        {
            return itemHandler.GetRevisionChildren(repId, dirRevisionId);
        }
    }
}
