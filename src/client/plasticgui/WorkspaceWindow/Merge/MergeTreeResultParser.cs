/*
 * Tells whether a merge tree result has file conflicts, in the result itself or in any nested
 * writable xlink merge result, searched recursively.
 */
using Codice.Client.Commands.Merge;
using Codice.CM.Common.Merge;
using Codice.CM.Common.Serialization;


namespace PlasticGui.WorkspaceWindow.Merge
{
    public class MergeTreeResultParser
    {
        public static bool HasFileConflicts(MergeTreeResult conflicts)
        {
            if (conflicts == null)
                return false;

            if (conflicts.FileConflicts.Count > 0)
                return true;

            return HasWritableXlinkFileConflicts(conflicts.WritableXlinkConflicts);
        }

        static bool HasWritableXlinkFileConflicts(MergeConflictArray writableXlinkConflicts)
        {
            // Xlink conflicts without a merge result are skipped; recursion goes as deep as the
            // xlinks are nested.
            if (writableXlinkConflicts == null || writableXlinkConflicts.Count == 0)
                return false;

            foreach (ClientWritableXlinkConflict xlinkConflict in writableXlinkConflicts)
            {
                if (xlinkConflict.XlinkMergeResult == null)
                    continue;

                if (HasFileConflicts(xlinkConflict.XlinkMergeResult.ResultConflicts))
                    return true;
            }

            return false;
        }
    }
}
