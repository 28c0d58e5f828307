/*
 * Returns the revision id of the side a diff entry reviews: the left side for Left entries and the
 * right side otherwise, or -1 when that side has no revision.
 */
using Codice.CM.Common;

namespace PlasticGui.WorkspaceWindow.CodeReview
{
    public static class DiffViewEntryExtension
    {
        public static long GetRevisionId(this DiffViewEntry entry)
        {
            RevisionInfo revInfo = entry.Type == EnumCodeReviewEntryType.Left ?
                entry.Left.Revision : entry.Right.Revision;

            return revInfo == null ? -1 : revInfo.Id;
        }
    }
}
