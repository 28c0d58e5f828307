// Stand-in for AutomaticShelveComment of the client core (Codice.Client.Commands): the comment of the shelves made
// by a switch.
using Codice.CM.Common;

namespace Codice.Client.Commands
{
    public static class AutomaticShelveComment
    {
        public const string Comment = "Shelve of the pending changes before a switch";

        public static bool IsAutomaticShelve(ObjectInfo objectInfo)
        {
            RepObjectInfo repObject = objectInfo as RepObjectInfo;
            return repObject != null && repObject.Comment == Comment;
        }
    }
}
