// Stand-in for RevisionDataHandler of the client core (Codice.Client.BaseCommands), which is not part of this project.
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
            throw new NotSupportedException("GetDirectoryRevisionData is not stood in");
        }
    }
}
