// Stand-in for ChangeInfoType of the client core (Codice.Client.BaseCommands), which is not part of this project.
using System;

namespace Codice.Client.BaseCommands
{
    public static class ChangeInfoType
    {
        public static bool HasDiffInfo(ChangeInfo changeInfo)
        {
            throw new NotSupportedException("HasDiffInfo is not stood in");
        }

        public static bool IsAdded(ChangeInfo changeInfo)
        {
            throw new NotSupportedException("IsAdded is not stood in");
        }

        public static bool IsDeleted(ChangeInfo changeInfo)
        {
            throw new NotSupportedException("IsDeleted is not stood in");
        }
    }
}
