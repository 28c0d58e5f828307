// Stand-in for DirectoryConflictMessages of the client core (Codice.Client.BaseCommands.Merge): the texts of the
// directory conflicts of a merge.
using Codice.CM.Common.Merge;

namespace Codice.Client.BaseCommands.Merge
{
    public static class DirectoryConflictMessages
    {
        public static string GetConflictName(DirectoryConflict conflict, bool bIsCherrypickMerge)
        {
            if (conflict is EvilTwinConflict)
                return ((EvilTwinConflict)conflict).IsMovedEvilTwin ? "Moved evil twin" : "Evil twin";

            if (conflict is ChangeDeleteConflict)
                return ((ChangeDeleteConflict)conflict).IsChangeDelete ? "Changed/deleted" : "Deleted/changed";

            if (conflict is MoveDeleteConflict)
                return ((MoveDeleteConflict)conflict).IsMoveDelete ? "Moved/deleted" : "Deleted/moved";

            if (conflict is DivergentMoveConflict)
                return "Divergent move";

            return conflict.GetType().Name;
        }
    }
}
