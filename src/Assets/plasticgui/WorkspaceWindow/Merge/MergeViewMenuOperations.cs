/*
 * Provides two lookups for merge view context menus. Each searches a MergeTreeResult and then
 * recurses into the nested result of every writable xlink conflict, so items inside xlinked trees
 * are found too. One tells whether an automatic-merge item is among the files modified on source.
 * The other picks the localized diff menu title for a directory conflict's category.
 */
using Codice.CM.Common.Merge;

using Codice.Client.Commands.Merge;

namespace PlasticGui.WorkspaceWindow.Merge
{
    public static class AutomaticMergesViewMenuOperations
    {
        /// <summary>
        /// Recursion goes as deep as the xlink nesting does; the first hit at any level returns
        /// true.
        /// </summary>
        public static bool IsChangedItem(MergeTreeResult conflicts, object automaticMergeItem)
        {
            if (conflicts.FilesModifiedOnSource.Contains(automaticMergeItem))
                return true;

            //Note: dirs will never have a conflict associated to the source, so we
            //don't need to check by dir path.
            foreach (ClientWritableXlinkConflict xlink in conflicts.WritableXlinkConflicts)
            {
                if (IsChangedItem(xlink.XlinkMergeResult.ResultConflicts, automaticMergeItem))
                    return true;
            }

            return false;
        }
    }

    public static class DirectoryConflictViewMenuOperations
    {
        /// <summary>
        /// The category lists are checked in a fixed order, and the first list containing the
        /// conflict decides the title. The nested xlink results are searched only after all seven
        /// local lists.
        /// </summary>
        public static string GetContextMenuTitleForDirectoryConflict(
            MergeTreeResult conflicts, DirectoryConflict conflict)
        {
            if (conflicts.EvilTwins.Contains(conflict))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffSourceWithDestinationEvilTwin);

            if (conflicts.AddMoveConflicts.Contains(conflict))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffSourceWithDestinationAddMove);

            if (conflicts.CyleMoveConflicts.Contains(conflict))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffSourceWithDestinationCycleMove);

            if (conflicts.DeleteMoveConflicts.Contains(conflict))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffSourceWithDestinationDeleteMove);

            if (conflicts.MoveAddConflicts.Contains(conflict))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffSourceWithDestinationMoveAdd);

            if (conflicts.MoveDeleteConflicts.Contains(conflict))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffSourceWithDestinationMoveDelete);

            if (conflicts.MovedEvilTwins.Contains(conflict))
                return PlasticLocalization.GetString(
                    PlasticLocalization.Name.DiffSourceWithDestinationMoveEvilTwin);

            foreach (ClientWritableXlinkConflict xlink in conflicts.WritableXlinkConflicts)
            {
                string menuText = GetContextMenuTitleForDirectoryConflict(
                    xlink.XlinkMergeResult.ResultConflicts,
                    conflict);

                // A nested call returns null when nothing matched, so the first non-empty title
                // found wins.
                if (!string.IsNullOrEmpty(menuText))
                    return menuText;
            }

            // A conflict found in none of the lists, here or in any nested xlink result, gets null
            // rather than an empty string.
            return null;
        }
    }
}
