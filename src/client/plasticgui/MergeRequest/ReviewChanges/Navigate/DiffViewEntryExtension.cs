/*
 * Returns the revision id of the side an entry shows: left for Left-type entries, right otherwise,
 * or -1 when that side has no revision.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.MergeRequest
{
    public static class DiffViewEntryExtension
    {
        public static long GetRevisionId(this DiffViewEntry entry)
        {
            RevisionInfo info = entry.Type == EnumCodeReviewEntryType.Left
                ? entry.Left.Revision
                : entry.Right.Revision;

            if (info == null)
                return -1;

            return info.Id;
        }
    }
}
